using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A ladder or a jump along a NavMeshLink. The player near one of its ends gets it highlighted,
/// with activitySide true at the start end and false at the other.
/// </summary>
public class ActivityScript : MonoBehaviour
{
    public NavMeshLink link;
    public bool isLadder;
    public bool isJump;
    public string activityName;
    public Vector3 startIconOffset;
    public Vector3 endIconOffset;
    public Vector3 startPointInversed;
    public Vector3 endPointInversed;
    public float reach = 2f;
    GameObject player;

    void Start()
    {
        player = GameObject.FindWithTag("Player");
    }

    void Update()
    {
        startPointInversed = link.transform.TransformPoint(link.startPoint);
        endPointInversed = link.transform.TransformPoint(link.endPoint);
        PlayerMoves pMoves = player.GetComponent<PlayerMoves>();

        if (Vector3.Distance(player.transform.position, startPointInversed) < reach)
        {
            pMoves.activityHighlited = gameObject;
            pMoves.activitySide = true;
        }
        else if (Vector3.Distance(player.transform.position, endPointInversed) < reach)
        {
            pMoves.activityHighlited = gameObject;
            pMoves.activitySide = false;
        }
        else if (pMoves.activityHighlited == gameObject)
        {
            pMoves.activityHighlited = null;
        }
    }
}
