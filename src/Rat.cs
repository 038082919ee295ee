/*
 * A melee enemy that walks toward the player's feet while it has a clear line of sight, and heads
 * for the last place it saw the player after losing sight. Otherwise it wanders, steering around
 * obstacles, while within its roam distance. FixedUpdate picks one behaviour per physics step and
 * sets the rigidbody velocity. Update decays the timers for the hit flash, the bite cooldown,
 * knockback and facing flips. Other code drives damage and knockback through DamageHP, PushBack
 * and their variants. Animation runs as a coroutine that reschedules itself and is restarted by
 * NewAnim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rat : MonoBehaviour {

    float move_speed = 2.8f;

    float atk_cd;
    float atk_cd_time = 2f;
    float range = 0.5f;
    public Sprite open_bite;
    public Sprite closed_bite;
    float flip_cd;
    float flip_cd_buildup;

    public SpriteRenderer sprite_renderer;
    public SpriteRenderer bite_sprite_renderer;
    public Collider2D true_collider_2d;

    public Sprite[] move_anim;
    public Sprite[] hurt_anim;
    public Sprite[] death_anim;
    public float move_rate;
    public float hurt_rate;
    public float death_rate;
    Sprite[] current_anim;
    int current_frame;
    IEnumerator anim_routine;
    float current_rate;

    public LayerMask layers;
    public Transform feet_pos;
    GameObject player_go;
    Transform player_feet_pos;
    public Rigidbody2D rigidbody_2d;
    public Collider2D collider_2d;
    float dist;
    float dir;
    Vector2 dir_v2;
    Vector2 feet_v2;
    Vector2 player_feet_v2;
    
    bool dead;
    int anim_num;

    Player player_script;
    MainCam cam_script;
    public MeltOnLava melt_script;

    bool spotted;
    Vector2 last_spot;
    Vector2 last_dir_v2;
    int last_dir;
    float step;
    float fd_time;
    float dist_per_step;
    float damage = 0.2f;
    float shove_force = 10f;
    float random_due;
    /// <summary>
    /// Health runs from 1 down to 0, and DamageHP clamps it at 0; several checks compare hp with
    /// exactly 0.
    /// </summary>
    public float hp = 1f;
    float blood;
    int drop_amount;
    Color blood_color;
    float roam_dist = 24f;
    float sight_dist = 8f;
    float turn_dist = 0.7f;

    float pushed;
    Vector2 push_force;

    // Use this for initialization
    void Start () {
        // Per-rat variation: speed and attack cooldown vary by ±20%, and roam distance ranges from
        // 24 up to 43.2.
        move_speed *= Random.Range(0.8f, 1.2f);
        roam_dist *= Random.Range(1f, 1.8f);
        atk_cd_time *= Random.Range(0.8f, 1.2f);

        // Captured once, so dist_per_step is the distance covered in one physics step at this
        // rat's speed.
        fd_time = Time.fixedDeltaTime;
        dist_per_step = move_speed * fd_time;
        player_go = GameObject.FindWithTag("Player");
        player_feet_pos = GameObject.FindWithTag("Player Feet").GetComponent<Transform>();
        player_script = player_go.GetComponent<Player>();
        cam_script = Camera.main.gameObject.GetComponent<MainCam>();

        // Integer Random.Range excludes its maximum, so each rat drops 2 to 4 coins.
        drop_amount = Random.Range(2, 5);
        blood_color = new Color(0.9f, 0f, 0f);
        atk_cd = atk_cd_time;

        current_anim = move_anim;
        current_rate = move_rate;
        // A random first frame keeps groups of rats out of step.
        current_frame = Random.Range(0, current_anim.Length);
        Animate();
    }

    // Update is called once per frame
    void Update()
    {
        if (blood > 0 && !dead)
        {
            // The red flash lasts 0.2 seconds: blood 1 tints the sprite (1,0,0), and blood 0.5
            // tints it (1,0.5,0.5). Once the rat is dead this is skipped, so the grey death tint
            // stays.
            blood = Mathf.Max(0f, blood - Time.deltaTime / 0.2f);
            float bc = 1 - blood;
            sprite_renderer.color = new Color(1f, bc, bc);
        }

        atk_cd = Mathf.Max(0f, atk_cd - Time.deltaTime);

        if (hp > 0) {
            // Knockback decays at 3 per second while alive and 1.6 per second while dead. A live
            // push therefore goes from 1 to 0.75 in about 0.083 seconds and reaches 0 after about
            // 0.33 seconds.
            pushed = Mathf.Max(0f, pushed - Time.deltaTime * 3);
        } else
        {
            pushed = Mathf.Max(0f, pushed - Time.deltaTime * 1.6f);
        }
        // The hurt animation plays only for the first quarter of a live knockback, then the move
        // animation returns.
        if (hp > 0 && pushed < 0.75f && anim_num != 0)
        {
            NewAnim(0);
        }

        flip_cd = Mathf.Max(0f, flip_cd - Time.deltaTime);
        flip_cd_buildup = Mathf.Max(0f, flip_cd_buildup - Time.deltaTime);
    }
    void FixedUpdate()
    {
        // The body collider is solid only during knockback and after death; otherwise it is a
        // trigger.
        if (hp > 0 && pushed == 0)
        {
            true_collider_2d.isTrigger = true;
        }
        rigidbody_2d.velocity = Vector2.zero;

        feet_v2 = new Vector2(feet_pos.position.x, feet_pos.position.y);
        player_feet_v2 = new Vector2(player_feet_pos.position.x + player_script.border_distance, player_feet_pos.position.y);
        dir_v2 = (player_feet_v2 - feet_v2).normalized;
        dir = Mathf.Atan2(dir_v2.y, dir_v2.x) * Mathf.Rad2Deg;
        dist = Vector2.Distance(feet_v2, player_feet_v2);

        
        // The first matching case wins. A dead rat slides at half strength as pushed fades. A live
        // rat with pushed above 0.75 moves at push_force × (pushed − 0.75) × 4: full push_force at
        // pushed 1, and half at 0.875. After that it stands still until pushed reaches 0.
        if (hp == 0 && pushed > 0)
        {
            rigidbody_2d.velocity = push_force * pushed * 0.5f;
        }
        else if (pushed > 0.75f) 
        {
            rigidbody_2d.velocity = push_force * (pushed - 0.75f) * 4f;
        }
        else if (pushed > 0 || hp == 0)
        {
            rigidbody_2d.velocity = Vector2.zero;
        }
        else if (player_script.death && dist < roam_dist)
        {
            Roam();
        }
        else if (dist < sight_dist)
        {
            DetectPlayer();
        }
        else if (spotted)
        {
            MoveToLastTarget();
        }
        else if (in_roam_dist)
        {
            Roam();
        }
        // Facing follows the x velocity. Each flip check that finds movement sets the cooldown to
        // the current build-up and raises the build-up by 0.2, which decays at 1 per second, so
        // frequent direction checks space themselves out.
        if (pushed == 0 && flip_cd == 0)
        {
            if (rigidbody_2d.velocity.x < 0)
            {
                flip_cd = flip_cd_buildup;
                flip_cd_buildup += 0.2f;
                transform.localScale = new Vector3(-1, 1, 1);
            }
            else if (rigidbody_2d.velocity.x > 0)
            {
                flip_cd = flip_cd_buildup;
                flip_cd_buildup += 0.2f;
                transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

    bool in_roam_dist{
        get{
            return dist < roam_dist;
        }
    }
    void DetectPlayer() {
        // Line of sight is a raycast against layers toward the player. When it is blocked, the rat
        // chases the last sighting if it has one, and roams otherwise. When it is clear, the rat
        // chases and stores the sighting and its rounded heading for later roaming.
        RaycastHit2D hit = Physics2D.Raycast(feet_v2, dir_v2, dist, layers);
        if (hit.collider != null)
        {
            if (spotted)
            {
                MoveToLastTarget();
            }
            else
            {
                Roam();
            }
        }
        else
        {
            MoveToTarget();
            spotted = true;
            last_spot = player_feet_v2;
            last_dir_v2 = dir_v2;
            last_dir = Mathf.RoundToInt(dir);
        }
    }
    void Roam() {
        if (in_roam_dist) {
            RoamStep();
        }
    }
    void RoamStep() {
        if (random_due == 0)
        {
            // Every 80 to 299 physics steps, the heading turns by ±45 or ±90 degrees.
            random_due = Random.Range(80, 300);
            switch (Random.Range(0, 4))
            {
                case 0:
                    last_dir += 45;
                    last_dir_v2 = DegToVec(last_dir);
                    break;
                case 1:
                    last_dir -= 45;
                    last_dir_v2 = DegToVec(last_dir);
                    break;
                case 2:
                    last_dir += 90;
                    last_dir_v2 = DegToVec(last_dir);
                    break;
                case 3:
                    last_dir -= 90;
                    last_dir_v2 = DegToVec(last_dir);
                    break;
            }
        }
        else
        {
            random_due--;
        }

        // Snaps the heading to a multiple of 45: 100 becomes 90, and 130 becomes 135. For negative
        // headings the remainder is negative, so -100 becomes -90.
        int rem = last_dir % 45;
        float frac = rem / 45f;
        int i = 1;
        if (Random.Range(0, 2) == 0)
        {
            i = -1;
        }
        if (frac < 0.5f)
        {
            last_dir -= rem;
        }
        else
        {
            last_dir += 45 - rem;
        }
        last_dir_v2 = DegToVec(last_dir);
        // Probes up to 8 headings, each a turn_dist ray. With i = 1, the cumulative turns try
        // offsets 0, +45, −45, +90, −90, +135, −135 and +180 from the original heading; i = −1
        // tries the other side first. When all 8 probes hit, no velocity is set and the rat stays
        // still this step.
        for (int j = 0; j < 8; j++)
        {
            RaycastHit2D hit = Physics2D.Raycast(feet_v2, last_dir_v2, turn_dist, layers);
            if (hit.collider != null)
            {
                switch (j)
                {
                    case 0:
                        last_dir += 45 * i;
                        last_dir_v2 = DegToVec(last_dir);
                        break;
                    case 1:
                        last_dir -= 90 * i;
                        last_dir_v2 = DegToVec(last_dir);
                        break;
                    case 2:
                        last_dir += 135 * i;
                        last_dir_v2 = DegToVec(last_dir);
                        break;
                    case 3:
                        last_dir -= 180 * i;
                        last_dir_v2 = DegToVec(last_dir);
                        break;
                    case 4:
                        last_dir += 225 * i;
                        last_dir_v2 = DegToVec(last_dir);
                        break;
                    case 5:
                        last_dir -= 270 * i;
                        last_dir_v2 = DegToVec(last_dir);
                        break;
                    case 6:
                        last_dir += 315 * i;
                        last_dir_v2 = DegToVec(last_dir);
                        break;
                }
            }
            else
            {
                // Setting j to 8 ends the loop at the first clear heading.
                j = 8;
                MoveToRoam();
            }
        }
    }

    void MoveToTarget() {
        // The rat stops range (0.5) short of the player's feet. When one more step would reach
        // that point, it stops moving and bites if the cooldown has run out.
        float to_next_stop = dist - range;
        if (to_next_stop > dist_per_step)
        {
            Move(dir_v2 * move_speed);
        }
        else if (atk_cd == 0)
        {
            Attack();
        }
    }
    void MoveToRoam() {
        MoveRoam(last_dir_v2 * move_speed);
    }
    void MoveToLastTarget() {
        float last_spot_dist = Vector2.Distance(feet_v2, last_spot);
        last_dir_v2 = (last_spot - feet_v2).normalized;
        if (last_spot_dist > dist_per_step)
        {
            Move(last_dir_v2 * move_speed);
            last_spot_dist -= move_speed;
            if (last_spot_dist == 0)
            {
                spotted = false;
            }
        }
        else
        {
            Move(last_dir_v2 * last_spot_dist);
            spotted = false;
        }
    }
    
    void Move(Vector2 vel)
    {
        rigidbody_2d.velocity = vel;
    }
    void MoveRoam(Vector2 vel)
    {
        rigidbody_2d.velocity = vel;
    }
    Vector2 DegToVec(float deg)
    {
        float deg_rad = deg * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(deg_rad), Mathf.Sin(deg_rad));
    }

    void Animate() {
        // Frames advance only while the player is within roam distance, but the next frame is
        // always scheduled. Every animation loops back to frame 0.
        if (dist < roam_dist) {
            sprite_renderer.sprite = current_anim[current_frame];

            if (current_frame < current_anim.Length - 1)
            {
                current_frame++;
            }
            else
            {
                current_frame = 0;
            }
        }
        anim_routine = NextFrame(current_rate);
        StartCoroutine(anim_routine);
    }
    IEnumerator NextFrame(float f) {
        yield return new WaitForSeconds(f);
        Animate();
    }
    
    public void DamageHP(float dmg)
    {
        // Every hit on a live rat calls cam_script.Sleep. Hits after death still throw blood and
        // set blood, but the tint no longer changes.
        hp = Mathf.Max(0f, hp - dmg);
        if (!dead)
        {
            cam_script.Sleep();
        }
        // The killing blow runs once, guarded by dead. It disables collider_2d, makes the body
        // solid, zeroes the melt script's hp, reports the kill with the current distance, throws
        // 15 blood, scatters the coins within ±0.2 at z −5, and greys the sprite.
        if (hp == 0 && !dead)
        {
            dead = true;
            collider_2d.enabled = false;
            true_collider_2d.isTrigger = false;
            melt_script.hp = 0f;
            cam_script.EnemiesSlain(dist, transform.position);
            NewAnim(2);
            cam_script.ThrowBlood(transform.position, blood_color, 15);
            for (int i =0; i < drop_amount; i++)
            {
                cam_script.DropGold(new Vector3(transform.position.x + Random.Range(-0.2f, 0.2f), transform.position.y + Random.Range(-0.2f, 0.2f), -5));
            }
            sprite_renderer.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            cam_script.ThrowBlood(transform.position, blood_color, 5);
            blood = 1f;
        }
    }
    void NewAnim(int i) {
        // Stops the pending frame coroutine so that two animation loops never run together.
        StopCoroutine(anim_routine);
        anim_num = i;
        switch (i)
        {
            case 0:
                current_anim = move_anim;
                current_rate = move_rate;
                current_frame = 0;
                break;
            case 1:
                current_anim = hurt_anim;
                current_rate = hurt_rate;
                current_frame = 0;
                break;
            case 2:
                current_anim = death_anim;
                current_rate = death_rate;
                current_frame = 0;
                break;
        }
        Animate();
    }

    void Attack()
    {
        if (!player_script.death)
        {
            atk_cd = atk_cd_time;
            player_script.DamageHP(damage);
            player_script.DamageStun(feet_v2, shove_force);
            StartCoroutine(BiteSprite());
        }
    }
    /// <summary>
    /// Shows the open and then the closed bite sprite for about 33 ms each.
    /// </summary>
    IEnumerator BiteSprite() {
        bite_sprite_renderer.sprite = open_bite;
        bite_sprite_renderer.enabled = true;
        yield return new WaitForSeconds(0.033f);
        bite_sprite_renderer.sprite = closed_bite;
        yield return new WaitForSeconds(0.033f);
        bite_sprite_renderer.enabled = false;
    }

    public void PushBackCenter(Vector2 loc, float force)
    {
        // The direction isn't normalised, so the push grows with distance from loc.
        PushBack(feet_v2 - loc, force);
    }
    public void PushBackCenterDead(Vector2 loc, float force)
    {
        PushBackDead(feet_v2 - loc, force);
    }
    public void PushBack(Vector2 dir, float force)
    {
        true_collider_2d.isTrigger = false;
        push_force = dir * force;
        pushed = 1f;
        if (hp > 0)
        {
            NewAnim(1);
        }
        else
        {
            NewAnim(2);
        }
    }
    public void PushBackDead(Vector2 dir, float force)
    {
        if (hp == 0)
        {
            true_collider_2d.isTrigger = false;
            push_force = dir * force;
            pushed = 1f;
            if (hp > 0)
            {
                NewAnim(1);
            }
            else
            {
                NewAnim(2);
            }
        }
    }
}
