using UnityEngine;

/// <summary>
/// A place to work. The player within reach gets it highlighted, and its user works at it.
/// </summary>
public class JobObject : MonoBehaviour
{
    public GameObject user;
    public Vector3 iconOffset;
    public string nameShown;
    public string exitNameShown;
    public bool playerCanUse = true;
    public float reach = 3.4f;
    GameObject player;

    void Start()
    {
        player = GameObject.FindWithTag("Player");
    }

    void Update()
    {
        if (Vector3.Distance(transform.position, player.transform.position) < reach && user == null)
        {
            player.GetComponent<PlayerMoves>().jobHighlited = gameObject;
        }
        else if (player.GetComponent<PlayerMoves>().jobHighlited == gameObject)
        {
            player.GetComponent<PlayerMoves>().jobHighlited = null;
        }

        if (user != null)
        {
            user.GetComponent<Movement>().activatedJob = gameObject;
        }
    }
}
