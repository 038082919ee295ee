/*
 * Tracks which targets currently overlap the beam's trigger collider, with one list per target
 * type, and damages every listed target each time Shoot is called. OnTriggerEnter2D adds targets
 * as they enter and OnTriggerExit2D removes them as they leave. Each Shoot pass damages only
 * targets that can still be hit. It collects targets that can't into a matching del_ list and
 * removes them after the loop, because a List cannot be changed while foreach is enumerating it.
 * Start resizes the beam from the saved upgrade level before any overlaps are counted.
 */
using System.Collections.Generic;
using UnityEngine;

public class PulseRifleCollider : MonoBehaviour {

    //Classes
    List<Block> blocks = new List<Block>();
    List<Block> del_blocks = new List<Block>();
    List<Chest> chests = new List<Chest>();
    List<Chest> del_chests = new List<Chest>();
    List<Stalagmite> stalag = new List<Stalagmite>();
    List<Stalagmite> del_stalag = new List<Stalagmite>();
    List<Bat> bats = new List<Bat>();
    List<Bat> del_bats = new List<Bat>();
    List<Rat> rats = new List<Rat>();
    List<Rat> del_rats = new List<Rat>();
    List<OneEye> eyes = new List<OneEye>();
    List<OneEye> del_eyes = new List<OneEye>();
    List<ExplodingPlant> explants = new List<ExplodingPlant>();
    List<ExplodingPlant> del_explants = new List<ExplodingPlant>();
    List<Frog> frogs = new List<Frog>();
    List<Frog> del_frogs = new List<Frog>();
    List<Robot> robots = new List<Robot>();
    List<Robot> del_robots = new List<Robot>();
    List<Mole> moles = new List<Mole>();
    List<Mole> del_moles = new List<Mole>();
    /// <summary>
    /// Rebuilt on every ShootMoles call to record which moles have already been hit during that
    /// shot.
    /// </summary>
    List<Mole> single_moles = new List<Mole>();

    public BoxCollider2D box_2d;
    public SpriteRenderer sr;
    public Sprite ray_sprite_2;
    public Sprite ray_sprite_3;
    public PixelArtRotation.PixelRotation pr;
    /// <summary>
    /// Amount passed to each target's DamageHP or Damage(float) per Shoot call; chests and
    /// stalagmites are hit through a Damage overload that takes no amount.
    /// </summary>
    float damage = 6f;

    // Use this for initialization
    void Start () {
        // Upgrade level 2 or 3 lengthens the box and swaps the sprite. The offset is half the
        // length, so the box starts at the local origin and reaches forward: level 2 gives a
        // 9-unit box covering 0 to 9. Any other level keeps the prefab's collider and sprite.
        switch (PlayerPrefs.GetInt("pulse_rifle"))
        {
            case 2:
                box_2d.size = new Vector2(9f, 0.3425f);
                box_2d.offset = new Vector2(4.5f, 0f);
                sr.sprite = ray_sprite_2;
                break;
            case 3:
                box_2d.size = new Vector2(12f, 0.3425f);
                box_2d.offset = new Vector2(6f, 0f);
                sr.sprite = ray_sprite_3;
                break;
        }

        // Set after the switch so pr receives the upgraded sprite when one was chosen.
        pr._originalSprite = sr.sprite;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // An "Enemy" collider is tested for Bat, Rat, OneEye, ExplodingPlant, Frog and Robot in
        // that order, and goes into the first list whose type it has and that doesn't already hold
        // it. The Contains checks keep each enemy listed once, so it takes one hit per shot.
        switch (coll.tag) {
            case ("Enemy"):
                Bat bat = coll.GetComponent<Bat>();
                if (bat != null && !bats.Contains(bat))
                {
                    bats.Add(bat);
                }
                else {
                    Rat rat = coll.GetComponent<Rat>();
                    if (rat != null && !rats.Contains(rat))
                    {
                        rats.Add(rat);
                    }
                    else {
                        OneEye oneEye = coll.GetComponent<OneEye>();
                        if (oneEye != null && !eyes.Contains(oneEye))
                        {
                            eyes.Add(oneEye);
                        }
                        else {
                            ExplodingPlant explodingPlant = coll.GetComponent<ExplodingPlant>();
                            if (explodingPlant != null && !explants.Contains(explodingPlant))
                            {
                                explants.Add(explodingPlant);
                            }
                            else {
                                Frog frog = coll.GetComponent<Frog>();
                                if (frog != null && !frogs.Contains(frog))
                                {
                                    frogs.Add(frog);
                                }
                                else
                                {
                                    Robot robot = coll.GetComponent<Robot>();
                                    if (robot != null && !robots.Contains(robot))
                                    {
                                        robots.Add(robot);
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case ("Mole"):
                // The "Mole" collider sits on a child of the Mole object, and "Mole Hand" on a
                // grandchild. There is no Contains check here, so a mole whose body and hand both
                // overlap is listed twice. ShootMoles removes the duplicate per shot, and each
                // exit removes only one entry.
                Mole mole = coll.gameObject.transform.parent.GetComponent<Mole>();
                if (mole != null) {
                    moles.Add(mole);
                }
                break;
            case ("Mole Hand"):
                Mole mole2 = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();
                if (mole2 != null) {
                    moles.Add(mole2);
                }
                break;
            case ("Block"):
                Block block = coll.GetComponent<Block>();
                // Keeps each block listed once even if it enters again.
                if (!blocks.Contains(block))
                {
                    blocks.Add(block);
                }
                break;
            case ("Chest"):
                Chest chest = coll.GetComponent<Chest>();
                if (!chests.Contains(chest))
                {
                    chests.Add(chest);
                }
                break;
            case ("Stalag"):
                Stalagmite stal = coll.GetComponent<Stalagmite>();
                if (!stalag.Contains(stal))
                {
                    stalag.Add(stal);
                }
                break;
        }
    }
    void OnTriggerExit2D(Collider2D coll)
    {
        // List.Remove returns false and changes nothing when the target isn't listed, so exits for
        // targets already pruned by a Shoot pass are harmless.
        switch (coll.tag)
        {
            case ("Enemy"):
                Bat bat = coll.GetComponent<Bat>();
                if (bat != null)
                {
                    bats.Remove(bat);
                }
                else
                {
                    Rat rat = coll.GetComponent<Rat>();
                    if (rat != null)
                    {
                        rats.Remove(rat);
                    }
                    else {
                        OneEye oneEye = coll.GetComponent<OneEye>();
                        if (oneEye != null)
                        {
                            eyes.Remove(oneEye);
                        }
                        else {
                            ExplodingPlant explodingPlant = coll.GetComponent<ExplodingPlant>();
                            if (explodingPlant != null)
                            {
                                explants.Remove(explodingPlant);
                            }
                            else {
                                Frog frog = coll.GetComponent<Frog>();
                                if (frog != null)
                                {
                                    frogs.Remove(frog);
                                }
                                else
                                {
                                    Robot robot = coll.GetComponent<Robot>();
                                    if (robot != null)
                                    {
                                        robots.Remove(robot);
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case ("Mole"):
                Mole mole = coll.gameObject.transform.parent.GetComponent<Mole>();
                if (mole != null)
                {
                    moles.Remove(mole);
                }
                break;
            case ("Mole Hand"):
                Mole mole2 = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();
                if (mole2 != null)
                {
                    moles.Remove(mole2);
                }
                break;
            case ("Block"):
                blocks.Remove(coll.GetComponent<Block>());
                break;
            case ("Chest"):
                chests.Remove(coll.GetComponent<Chest>());
                break;
            case ("Stalag"):
                stalag.Remove(coll.GetComponent<Stalagmite>());
                break;
        }
    }
    /// <summary>
    /// One call damages everything currently in the beam once: blocks, chests and stalagmites
    /// first, then each enemy type, then moles. Each helper also prunes targets that can no longer
    /// be hit.
    /// </summary>
    public void Shoot() {
        ShootBlocks();
        ShootChests();
        ShootStalags();
        ShootBats();
        ShootRats();
        ShootEyes();
        ShootExplants();
        ShootFrogs();
        ShootRobots();
        ShootMoles();
    }
    void ShootBats() {
        // A bat is damaged only while its Collider2D is enabled. Otherwise it is queued and
        // removed after the loop, and the queue is then replaced, so the next shot starts with an
        // empty del_bats.
        foreach (Bat e in bats) {
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.DamageHP(damage);
            }
            else
            {
                del_bats.Add(e);
            }
        }
        foreach (Bat e in del_bats) {
            bats.Remove(e);
        }
        del_bats = new List<Bat>();
    }
    void ShootRats()
    {
        // Same damage-or-prune pattern as ShootBats.
        foreach (Rat e in rats)
        {
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.DamageHP(damage);
            }
            else
            {
                del_rats.Add(e);
            }
        }
        foreach (Rat e in del_rats)
        {
            rats.Remove(e);
        }
        del_rats = new List<Rat>();
    }
    void ShootEyes()
    {
        foreach (OneEye e in eyes)
        {
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.DamageHP(damage);
            }
            else
            {
                del_eyes.Add(e);
            }
        }
        foreach (OneEye e in del_eyes)
        {
            eyes.Remove(e);
        }
        del_eyes = new List<OneEye>();
    }
    void ShootExplants()
    {
        foreach (ExplodingPlant e in explants)
        {
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.DamageHP(damage);
            }
            else
            {
                del_explants.Add(e);
            }
        }
        foreach (ExplodingPlant e in del_explants)
        {
            explants.Remove(e);
        }
        del_explants = new List<ExplodingPlant>();
    }
    void ShootFrogs()
    {
        foreach (Frog e in frogs)
        {
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.DamageHP(damage);
            }
            else
            {
                del_frogs.Add(e);
            }
        }
        foreach (Frog e in del_frogs)
        {
            frogs.Remove(e);
        }
        del_frogs = new List<Frog>();
    }
    void ShootRobots()
    {
        foreach (Robot e in robots)
        {
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.DamageHP(damage);
            }
            else
            {
                del_robots.Add(e);
            }
        }
        foreach (Robot e in del_robots)
        {
            robots.Remove(e);
        }
        del_robots = new List<Robot>();
    }
    void ShootMoles()
    {
        // A mole is damaged only when ready and not dead, and single_moles stops a mole listed
        // twice from taking damage twice in one shot. A mole that isn't ready but isn't dead stays
        // listed without damage. Dead moles are pruned.
        single_moles = new List<Mole>();
        foreach (Mole e in moles)
        {
            if (e.ready && !e.death && !single_moles.Contains(e)){
                single_moles.Add(e);
                e.DamageHP(damage);
            }
            else if (e.death)
            {
                del_moles.Add(e);
            }
        }
        foreach (Mole e in del_moles)
        {
            moles.Remove(e);
        }
        del_moles = new List<Mole>();
    }
    void ShootBlocks()
    {
        foreach (Block e in blocks)
        {
            // Blocks are judged by activeInHierarchy rather than by their collider.
            if (e.gameObject.activeInHierarchy)
            {
                e.Damage(damage);
            }
            else
            {
                del_blocks.Add(e);
            }
        }
        foreach (Block e in del_blocks)
        {
            blocks.Remove(e);
        }
        del_blocks = new List<Block>();
    }
    void ShootChests()
    {
        foreach (Chest e in chests)
        {
            // Chests and stalagmites follow the same pattern but call Damage without the damage
            // amount.
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.Damage();
            }
            else
            {
                del_chests.Add(e);
            }
        }
        foreach (Chest e in del_chests)
        {
            chests.Remove(e);
        }
        del_chests = new List<Chest>();
    }
    void ShootStalags()
    {
        foreach (Stalagmite e in stalag)
        {
            if (e.gameObject.GetComponent<Collider2D>().enabled)
            {
                e.Damage();
            }
            else
            {
                del_stalag.Add(e);
            }
        }
        foreach (Stalagmite e in del_stalag)
        {
            stalag.Remove(e);
        }
        del_stalag = new List<Stalagmite>();
    }
}
