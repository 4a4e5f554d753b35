/*
 * Drives a pickable item each frame. It switches physics by ownership and offers itself as the
 * player's highlighted item when close. It hides or shows its plane by floor, attaches to the
 * owner's hand or torso by slot, and recolours when its colour source changes. Start finds the
 * Player-tagged object and the Ctrl Database, and the later steps depend on both.
 */
using UnityEngine;

public class ItemScript : MonoBehaviour
{
    public string itemName;
    public string itemDescription;
    public GameObject itemOwner;
    Database dBase;
    public string itemType;
    public string slotType;
    public Vector3 gripVector;
    public Vector3 hangVector;
    public string itemTakeKeyCode;
    public GameObject colorizingObject;
    public GameObject colorizedObject;
    GameObject ctrl;
    public GameObject player;

    void Start()  // Start is called before the first frame update
    {
        player = GameObject.FindWithTag("Player");
        dBase = GameObject.Find("Ctrl").GetComponent<Database>();

        // Renderers on objects named HumanBase1 are skipped here and in Colorize, so they keep
        // their own colour.
        Renderer[] rends = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rends)
        {
            if (r.gameObject.name != "HumanBase1")
            {
                r.material.SetColor("_BaseColor", dBase.mainLevelColor);
            }
        }
    }

    void Update() // Update is called once per frame
    {
        // ToggleVisibility runs before Positioning, so for item-slot objects the hand or torso
        // choice has the last word on visibility.
        ToggleRigidbody();
        CheckForPlayer();
        ToggleVisibility();
        Positioning();
        ColorizeConstantly();
    }

    public void Colorize(Color col)
    {
        Renderer[] rends = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rends)
        {
            if (r.gameObject.name != "HumanBase1")
            {
                r.material.SetColor("_BaseColor", col);
            }
        }
    }

    private void ColorizeConstantly()
    {
        // colorizedObject remembers the last colour source applied, so Colorize runs only when the
        // source changes. Losing the source restores the level colour once, and when both are null
        // nothing happens.
        if (colorizingObject == null && colorizedObject != null)
        {
            Colorize(dBase.mainLevelColor);
            colorizedObject = null;
        } else
        {
            if (colorizedObject != colorizingObject)
            {
                // The colour source must carry a NightZoning component.
                Colorize(colorizingObject.GetComponent<NightZoning>().newColor);
                colorizedObject = colorizingObject;
            }
        }
    }

    public bool deactivateColliders = true;
    void ToggleRigidbody()
    {
        // A free item is a dynamic, collidable body. An owned item is kinematic with its collider
        // off, so it follows its holder without physics.
        if (deactivateColliders)
        {
            if (itemOwner == null)
            {
                GetComponent<Rigidbody>().isKinematic = false;
                GetComponent<Collider>().enabled = true;
            } else
            {
                GetComponent<Rigidbody>().isKinematic = true;
                GetComponent<Collider>().enabled = false;
            }
        }
    }

    void CheckForPlayer()  // can be taken or not
    {
        if (GetComponent<ThrowItemScript>())
        {
            // An item whose ThrowItemScript is activated is skipped, and the highlight is left as
            // it was.
            if (!GetComponent<ThrowItemScript>().activated)
            {
                // When within 3.4 units of the player and unowned, the item claims the highlight.
                // When it leaves, it clears the highlight only if it still holds it, so it never
                // clears another item's claim. With several items in range, the last one updated
                // wins.
                if (Vector3.Distance(transform.position, player.transform.position) < 3.4f && itemOwner == null)
                {
                    player.GetComponent<PlayerMoves>().itemHighlited = gameObject;
                } else
                {
                    if (player.GetComponent<PlayerMoves>().itemHighlited == gameObject)
                    {
                        player.GetComponent<PlayerMoves>().itemHighlited = null;
                    }
                }
            }
        } else
        {
            if (Vector3.Distance(transform.position, player.transform.position) < 3.4f && itemOwner == null)
            {
                player.GetComponent<PlayerMoves>().itemHighlited = gameObject;
            }
            else
            {
                if (player.GetComponent<PlayerMoves>().itemHighlited == gameObject)
                {
                    player.GetComponent<PlayerMoves>().itemHighlited = null;
                }
            }
        }
    }

    void ToggleVisibility()  // visible Scripts
    {
        float myYPos = 0;
        if (itemOwner == null)
        {
            myYPos = transform.position.y;
        } else
        {
            // A held item takes its height from the owner's torso, so it shares the owner's floor.
            myYPos = itemOwner.GetComponent<Movement>().torso.transform.position.y;
        }
        // Below 8, from 8 to 15 and from 15 to 22 are floors 0, 1 and 2. An item shows when the
        // player's level is at least its floor, so an item at y 10 is hidden while playerLevel is
        // 0. At 22 or above, visibility is left as it was.
        if (myYPos < 8)  // first Level
        {
            if (player.GetComponent<PlayerMoves>().playerLevel >= 0)
            {
                Visible(true);
            } else
            {
                Visible(false);
            }
        }
        if (myYPos >= 8 && myYPos < 15)  // second Level
        {
            if (player.GetComponent<PlayerMoves>().playerLevel >= 1)
            {
                Visible(true);
            }
            else
            {
                Visible(false);
            }
        }
        if (myYPos >= 15 && myYPos < 22)  // third Level
        {
            if (player.GetComponent<PlayerMoves>().playerLevel >= 2)
            {
                Visible(true);
            }
            else
            {
                Visible(false);
            }
        }
    }

    void Positioning()
    {
        // Each frame the item is snapped to the bone's world pose and then parented to it, so its
        // local position is near zero before gripVector or hangVector is added. The offset is
        // therefore applied afresh in bone space and never piles up.
        if (itemOwner != null)
        {
            // A gun is in hand while slot 1 is active and a secondary while slot 2 is. Otherwise
            // each hangs on the torso at its own angle.
            if (slotType == "gun")
            {
                if (itemOwner.GetComponent<Movement>().slotActive == 1)
                {
                    Transform righthand = itemOwner.transform.Find("Armature/Pelvis/Torso/Shoulder.R/Arm.R/Hand.R");
                    transform.position = righthand.position;
                    transform.rotation = righthand.rotation * Quaternion.Euler(0, 90, 90);
                    transform.parent = righthand;
                    transform.localPosition += gripVector;
                }
                else
                {
                    Transform torso = itemOwner.transform.Find("Armature/Pelvis/Torso");
                    transform.position = torso.position;
                    transform.rotation = torso.rotation * Quaternion.Euler(-30, -90, 90);
                    transform.parent = torso;
                    transform.localPosition += hangVector;
                }
            }

            if (slotType == "secondary")
            {
                if (itemOwner.GetComponent<Movement>().slotActive == 2)
                {
                    Transform righthand = itemOwner.transform.Find("Armature/Pelvis/Torso/Shoulder.R/Arm.R/Hand.R");
                    transform.position = righthand.position;
                    transform.rotation = righthand.rotation * Quaternion.Euler(0, 90, 90);
                    transform.parent = righthand;
                    transform.localPosition += gripVector;
                }
                else
                {
                    Transform torso = itemOwner.transform.Find("Armature/Pelvis/Torso");
                    transform.position = torso.position;
                    transform.rotation = torso.rotation * Quaternion.Euler(0, -90, -90);
                    transform.parent = torso;
                    transform.localPosition += hangVector;
                }
            }

            if (slotType == "item")
            {
                // An item's slot is 3 plus its index in the owner's thirdSlot list, so the third
                // entry maps to slot 5. An item missing from the list gets -1.
                int activeSlot = -1;
                for (int i = 0; i < itemOwner.GetComponent<Movement>().thirdSlot.Count; i++)
                {
                    if (itemOwner.GetComponent<Movement>().thirdSlot[i] == gameObject)
                    {
                        activeSlot = 3 + i;
                    }
                }
                if (itemOwner.GetComponent<Movement>().slotActive == activeSlot)
                {
                    Visible(true);
                    Transform righthand = itemOwner.transform.Find("Armature/Pelvis/Torso/Shoulder.R/Arm.R/Hand.R");
                    transform.position = righthand.position;
                    transform.rotation = righthand.rotation * Quaternion.Euler(0, 90, 90);
                    transform.parent = righthand;
                    transform.localPosition += gripVector;
                }
                else
                {
                    Visible(false);
                    Transform torso = itemOwner.transform.Find("Armature/Pelvis/Torso");
                    transform.position = torso.position;
                    transform.rotation = torso.rotation * Quaternion.Euler(0, -90, -90);
                    transform.parent = torso;
                    transform.localPosition += hangVector;
                }
            }

        } else
        {
            // A free item is detached from any bone it was parented to.
            transform.parent = null;
        }
    }

    void Visible(bool isVisible)
    {
        // Needs a PartsLook on this object with its Plane assigned.
        GetComponent<PartsLook>().Plane.GetComponent<MeshRenderer>().enabled = isVisible;
    }
}
