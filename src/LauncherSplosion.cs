/*
 * Tracks everything currently inside the blast's trigger area so that a single Splode call can hit
 * it all at once. OnTriggerEnter2D and OnTriggerExit2D sort colliders by tag and component into
 * per-type lists. Living enemies go into one list; enemies reached through an "Enemy Feet"
 * collider go into a dead_ list and are only pushed, never damaged. Splode runs one pass per type
 * in a fixed order and then shakes the camera. OnDisable empties the tracked lists so a reused
 * object starts with nothing in range.
 */
using UnityEngine;
using System.Collections.Generic;

public class LauncherSplosion : MonoBehaviour {
  /// <summary>
  /// Each tracked type has a working list and a del_ list that collects entries to drop after a
  /// pass, because removing from a list while foreach walks it throws InvalidOperationException.
  /// </summary>
  List<Block> blocks = new List<Block>();
  List<Block> del_blocks = new List<Block>();
  List<Chest> chests = new List<Chest>();
  List<Chest> del_chests = new List<Chest>();
  List<Stalagmite> stalag = new List<Stalagmite>();
  List<Stalagmite> del_stalag = new List<Stalagmite>();
  List<Bat> bats = new List<Bat>();
  List<Bat> del_bats = new List<Bat>();
  /// <summary>
  /// Filled from the parent of an "Enemy Feet" collider and used only by the SplodeDead passes.
  /// </summary>
  List<Bat> dead_bats = new List<Bat>();
  List<Rat> rats = new List<Rat>();
  List<Rat> del_rats = new List<Rat>();
  List<Rat> dead_rats = new List<Rat>();
  List<OneEye> eyes = new List<OneEye>();
  List<OneEye> del_eyes = new List<OneEye>();
  List<OneEye> dead_eyes = new List<OneEye>();
  List<ExplodingPlant> explants = new List<ExplodingPlant>();
  List<ExplodingPlant> del_explants = new List<ExplodingPlant>();
  List<Frog> frogs = new List<Frog>();
  List<Frog> del_frogs = new List<Frog>();
  List<Frog> dead_frogs = new List<Frog>();
  List<Robot> robots = new List<Robot>();
  List<Robot> del_robots = new List<Robot>();
  List<Robot> dead_robots = new List<Robot>();
  List<Mole> moles = new List<Mole>();
  List<Mole> del_moles = new List<Mole>();
  /// <summary>
  /// Rebuilt on every SplodeMoles call to stop one mole being damaged twice in a blast, since moles
  /// can hold the same mole more than once.
  /// </summary>
  List<Mole> single_moles = new List<Mole>();

  public MainCam cam_script;

  float damage = 6;
  float force = 2.6f;
  float splosion_shake_pow;

  void Start () {
    // Level 1 gives 0.15, level 2 gives 0.225 and level 3 gives 0.3; a missing key reads as 0 and
    // gives 0.075.
    splosion_shake_pow = 0.15f + (PlayerPrefs.GetInt("launcher")-1)*0.075f;
  }

  void OnTriggerEnter2D (Collider2D coll) {
    // If a component is found but already listed, the else branch tries the next type, which finds
    // nothing on a single-type enemy, so no duplicate is added.
    if (coll.tag == "Enemy") {
      Bat bat_script = coll.GetComponent<Bat>();
      if (bat_script != null && !bats.Contains(bat_script)) {
        bats.Add(bat_script);
      } else {
        Rat rat_script = coll.GetComponent<Rat>();
        if (rat_script != null && !rats.Contains(rat_script)) {
          rats.Add(rat_script);
        } else {
          OneEye eye_script = coll.GetComponent<OneEye>();
          if (eye_script != null && !eyes.Contains(eye_script)) {
            eyes.Add(eye_script);
          } else {
            ExplodingPlant explant_script = coll.GetComponent<ExplodingPlant>();
            if (explant_script != null && !explants.Contains(explant_script)) {
              explants.Add(explant_script);
            } else {
              Frog frog_script = coll.GetComponent<Frog>();
              if (frog_script != null && !frogs.Contains(frog_script)) {
                frogs.Add(frog_script);
              } else {
                Robot robot_script = coll.GetComponent<Robot>();
                if (robot_script != null && !robots.Contains(robot_script)) {
                  robots.Add(robot_script);
                }
              }
            }
          }
        }
      }
    } else if (coll.tag == "Mole") {
      Mole mole_script = coll.gameObject.transform.parent.GetComponent<Mole>();
      if (mole_script != null) {
        // Added with no Contains check, so a mole whose body and hand are both inside appears
        // twice.
        moles.Add(mole_script);
      }
    } else if (coll.tag == "Mole Hand") {
      Mole mole_script = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();
      if (mole_script != null) {
        moles.Add(mole_script);
      }
    } else if (coll.tag == "Enemy Feet") {
      Bat bat_script = coll.gameObject.transform.parent.GetComponent<Bat>();
      if (bat_script != null && !dead_bats.Contains(bat_script)) {
        dead_bats.Add(bat_script);
      } else {
        Rat rat_script = coll.gameObject.transform.parent.GetComponent<Rat>();
        if (rat_script != null && !dead_rats.Contains(rat_script)) {
          dead_rats.Add(rat_script);
        } else {
          OneEye eye_script = coll.gameObject.transform.parent.GetComponent<OneEye>();
          if (eye_script != null && !dead_eyes.Contains(eye_script)) {
            dead_eyes.Add(eye_script);
          } else {
            ExplodingPlant explant_script = coll.GetComponent<ExplodingPlant>();
            if (explant_script != null && !explants.Contains(explant_script)) {
              explants.Add(explant_script);
            } else {
              Frog frog_script = coll.gameObject.transform.parent.GetComponent<Frog>();
              if (frog_script != null && !dead_frogs.Contains(frog_script)) {
                dead_frogs.Add(frog_script);
              } else {
                Robot robot_script = coll.gameObject.transform.parent.GetComponent<Robot>();
                if (robot_script != null && !dead_robots.Contains(robot_script)) {
                  dead_robots.Add(robot_script);
                }
              }
            }
          }
        }
      }
    } else if (coll.tag == "Block") {
      Block block_script = coll.GetComponent<Block>();
      // The Contains check keeps a block that enters again from being listed twice and damaged
      // twice per blast.
      if (!blocks.Contains(block_script))
        blocks.Add(block_script);
    } else if (coll.tag == "Chest") {
      Chest chest_script = coll.GetComponent<Chest>();
      if (!chests.Contains(chest_script))
        chests.Add(chest_script);
    } else if (coll.tag == "Stalag") {
      Stalagmite stalag_script = coll.GetComponent<Stalagmite>();
      if (!stalag.Contains(stalag_script))
        stalag.Add(stalag_script);
    }
  }

  /// <summary>
  /// Undoes OnTriggerEnter2D for each type; List.Remove on an item that is not present just returns
  /// false. The feet branch has no ExplodingPlant case, so one added that way leaves only through
  /// its Enemy-tag exit or OnDisable.
  /// </summary>
  void OnTriggerExit2D (Collider2D coll) {
    if (coll.tag == "Enemy") {
      Bat bat_script = coll.GetComponent<Bat>();
      if (bat_script != null) {
        bats.Remove(bat_script);
      } else {
        Rat rat_script = coll.GetComponent<Rat>();
        if (rat_script != null) {
          rats.Remove(rat_script);
        } else {
          OneEye eye_script = coll.GetComponent<OneEye>();
          if (eye_script != null) {
            eyes.Remove(eye_script);
          } else {
            ExplodingPlant explant_script = coll.GetComponent<ExplodingPlant>();
            if (explant_script != null) {
              explants.Remove(explant_script);
            } else {
              Frog frog_script = coll.GetComponent<Frog>();
              if (frog_script != null) {
                frogs.Remove(frog_script);
              } else {
                Robot robot_script = coll.GetComponent<Robot>();
                if (robot_script != null) {
                  robots.Remove(robot_script);
                }
              }
            }
          }
        }
      }
    } else if (coll.tag == "Mole") {
      Mole mole_script = coll.gameObject.transform.parent.GetComponent<Mole>();
      // Remove takes out only the first match, so a mole listed twice stays tracked until its
      // second collider also leaves.
      if (mole_script != null && moles.Contains(mole_script)) {
        moles.Remove(mole_script);
      }
    } else if (coll.tag == "Mole Hand") {
      Mole mole_script = coll.gameObject.transform.parent.transform.parent.GetComponent<Mole>();
      if (mole_script != null && moles.Contains(mole_script)) {
        moles.Remove(mole_script);
      }
    } else if (coll.tag == "Enemy Feet") {
      Bat bat_script = coll.gameObject.transform.parent.GetComponent<Bat>();
      if (bat_script != null) {
        dead_bats.Remove(bat_script);
      } else {
        Rat rat_script = coll.gameObject.transform.parent.GetComponent<Rat>();
        if (rat_script != null) {
          dead_rats.Remove(rat_script);
        } else {
          OneEye eye_script = coll.gameObject.transform.parent.GetComponent<OneEye>();
          if (eye_script != null) {
            dead_eyes.Remove(eye_script);
          } else {
            Frog frog_script = coll.gameObject.transform.parent.GetComponent<Frog>();
            if (frog_script != null) {
              dead_frogs.Remove(frog_script);
            } else {
              Robot robot_script = coll.gameObject.transform.parent.GetComponent<Robot>();
              if (robot_script != null) {
                dead_robots.Remove(robot_script);
              }
            }
          }
        }
      }
    } else if (coll.tag == "Block") {
      blocks.Remove(coll.GetComponent<Block>());
    } else if (coll.tag == "Chest") {
      chests.Remove(coll.GetComponent<Chest>());
    } else if (coll.tag == "Stalag") {
      stalag.Remove(coll.GetComponent<Stalagmite>());
    }
  }

  /// <summary>
  /// Static targets go first, then for each enemy type the dead entries are pushed before the
  /// living ones are damaged. The shake is centered on the blast position with the strength set in
  /// Start.
  /// </summary>
  public void Splode () {
    SplodeBlocks();
    SplodeChests();
    SplodeStalags();
    SplodeDeadBats();
    SplodeBats();
    SplodeDeadRats();
    SplodeRats();
    SplodeDeadEyes();
    SplodeEyes();
    SplodeExplants();
    SplodeDeadFrogs();
    SplodeFrogs();
    SplodeDeadRobots();
    SplodeRobots();
    SplodeMoles();
    cam_script.ShakeScreenPoint(new Vector2(transform.position.x, transform.position.y), splosion_shake_pow, 4);
  }

  /// <summary>
  /// A bat whose collider has been disabled is not hit but queued for removal; live bats take 6
  /// damage and a push of 2.6 * 20 = 52 away from the blast center.
  /// </summary>
  void SplodeBats () {
    foreach (Bat bat_script in bats) {
      if (bat_script.gameObject.GetComponent<Collider2D>().enabled) {
        bat_script.DamageHP(damage);
        bat_script.PushBackCenter(new Vector2(transform.position.x, transform.position.y), force*20f);
      } else {
        del_bats.Add(bat_script);
      }
    }
    foreach (Bat bat_script in del_bats)
      bats.Remove(bat_script);
    // Reset after every pass so the next Splode starts with an empty removal queue.
    del_bats = new List<Bat>();
  }
  /// <summary>
  /// The dead passes push only and never prune; entries leave through OnTriggerExit2D or OnDisable.
  /// </summary>
  void SplodeDeadBats () {
    foreach (Bat bat_script in dead_bats) {
      bat_script.PushBackCenterDead(new Vector2(transform.position.x, transform.position.y), force*20f);
    }
  }
  void SplodeRats () {
    foreach (Rat rat_script in rats) {
      // Same pattern as SplodeBats with push 2.6 * 10 = 26.
      if (rat_script.gameObject.GetComponent<Collider2D>().enabled) {
        rat_script.DamageHP(damage);
        rat_script.PushBackCenter(new Vector2(transform.position.x, transform.position.y), force*10f);
      } else {
        del_rats.Add(rat_script);
      }
    }
    foreach (Rat rat_script in del_rats)
      rats.Remove(rat_script);
    del_rats = new List<Rat>();
  }

  void SplodeDeadRats () {
    foreach (Rat rat_script in dead_rats) {
      rat_script.PushBackCenterDead(new Vector2(transform.position.x, transform.position.y), force*10f);
    }
  }

  void SplodeEyes () {
    foreach (OneEye eye_script in eyes) {
      // Push is 2.6 * 14 = 36.4; SplodeDeadEyes uses the same value.
      if (eye_script.gameObject.GetComponent<Collider2D>().enabled) {
        eye_script.DamageHP(damage);
        eye_script.PushBackCenter(new Vector2(transform.position.x, transform.position.y), force*14f);
      } else {
        del_eyes.Add(eye_script);
      }
    }
    foreach (OneEye eye_script in del_eyes)
      eyes.Remove(eye_script);
    del_eyes = new List<OneEye>();
  }

  void SplodeDeadEyes () {
    foreach (OneEye eye_script in dead_eyes) {
      eye_script.PushBackCenterDead(new Vector2(transform.position.x, transform.position.y), force*14f);
    }
  }
  void SplodeExplants () {
    foreach (ExplodingPlant explant_script in explants) {
      // Plants take damage only; there is no push for this type.
      if (explant_script.gameObject.GetComponent<Collider2D>().enabled) {
        explant_script.DamageHP(damage);
      } else {
        del_explants.Add(explant_script);
      }
    }
    foreach (ExplodingPlant explant_script in del_explants)
      explants.Remove(explant_script);
    del_explants = new List<ExplodingPlant>();
  }

  void SplodeFrogs () {
    foreach (Frog frog_script in frogs) {
      if (frog_script.gameObject.GetComponent<Collider2D>().enabled) {
        frog_script.DamageHP(damage);
        // Push is 2.6 * 2 = 5.2 here and 2.6 for robots, the weakest of the enemy types.
        frog_script.PushBackCenter(new Vector2(transform.position.x, transform.position.y), force*2f);
      } else {
        del_frogs.Add(frog_script);
      }
    }
    foreach (Frog frog_script in del_frogs)
      frogs.Remove(frog_script);
    del_frogs = new List<Frog>();
  }
  void SplodeDeadFrogs () {
    foreach (Frog frog_script in dead_frogs) {
      frog_script.PushBackCenterDead(new Vector2(transform.position.x, transform.position.y), force*2f);
    }
  }
  void SplodeRobots () {
    foreach (Robot robot_script in robots) {
      if (robot_script.gameObject.GetComponent<Collider2D>().enabled) {
        robot_script.DamageHP(damage);
        robot_script.PushBackCenter(new Vector2(transform.position.x, transform.position.y), force*1f);
      } else {
        del_robots.Add(robot_script);
      }
    }
    foreach (Robot robot_script in del_robots)
      robots.Remove(robot_script);
    del_robots = new List<Robot>();
  }

  void SplodeDeadRobots () {
    foreach (Robot robot_script in dead_robots) {
      robot_script.PushBackCenterDead(new Vector2(transform.position.x, transform.position.y), force*1f);
    }
  }

  /// <summary>
  /// A mole is damaged only while ready and not dead, and at most once per call thanks to
  /// single_moles. Dead moles are pruned; moles that are merely not ready stay listed for a later
  /// blast.
  /// </summary>
  void SplodeMoles () {
    single_moles = new List<Mole>();
    foreach (Mole mole_script in moles) {
      if (mole_script.ready && !mole_script.death && !single_moles.Contains(mole_script)) {
        single_moles.Add(mole_script);
        mole_script.DamageHP(damage);
      }
      else if (mole_script.death)
        del_moles.Add(mole_script);
    }
    foreach (Mole mole_script in del_moles)
      moles.Remove(mole_script);
    del_moles = new List<Mole>();
  }

  void SplodeBlocks () {
    foreach (Block block_script in blocks) {
      // Blocks are pruned by activeInHierarchy instead of by their collider, unlike the other
      // types.
      if (block_script.gameObject.activeInHierarchy) {
        block_script.Damage(damage);
      } else {
        del_blocks.Add(block_script);
      }
    }
    foreach (Block block_script in del_blocks)
      blocks.Remove(block_script);
    del_blocks = new List<Block>();
  }

  void SplodeChests () {
    foreach (Chest chest_script in chests) {
      // A chest whose collider is off is dropped instead of hit; Damage takes no amount here.
      if (chest_script.gameObject.GetComponent<Collider2D>().enabled) {
        chest_script.Damage();
      } else {
        del_chests.Add(chest_script);
      }
    }
    foreach (Chest chest_script in del_chests)
      chests.Remove(chest_script);
    del_chests = new List<Chest>();
  }

  void SplodeStalags () {
    foreach (Stalagmite stalag_script in stalag) {
      if (stalag_script.gameObject.GetComponent<Collider2D>().enabled) {
        stalag_script.Damage();
      } else {
        del_stalag.Add(stalag_script);
      }
    }
    foreach (Stalagmite stalag_script in del_stalag)
      stalag.Remove(stalag_script);
    del_stalag = new List<Stalagmite>();
  }

  /// <summary>
  /// The del_ lists and single_moles are not reset here because every pass already clears them
  /// after use.
  /// </summary>
  void OnDisable () {
    blocks = new List<Block>();
    chests = new List<Chest>();
    stalag = new List<Stalagmite>();
    bats = new List<Bat>();
    dead_bats = new List<Bat>();
    rats = new List<Rat>();
    dead_rats = new List<Rat>();
    eyes = new List<OneEye>();
    dead_eyes = new List<OneEye>();
    explants = new List<ExplodingPlant>();
    frogs = new List<Frog>();
    dead_frogs = new List<Frog>();
    robots = new List<Robot>();
    dead_robots = new List<Robot>();
    moles = new List<Mole>();
  }
}
