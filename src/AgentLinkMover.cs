/*
 * Moves a NavMeshAgent across off-mesh links by hand instead of letting the agent cross them
 * automatically. A polling coroutine started from Start notices when the agent is on a link and
 * runs one of three traversal coroutines chosen by method. It waits for that coroutine to finish,
 * then tells the agent the link is complete so normal pathing resumes.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

[RequireComponent (typeof (NavMeshAgent))]
public class AgentLinkMover : MonoBehaviour {

	public OffMeshLinkMoveMethod method = OffMeshLinkMoveMethod.Parabola;
	public AnimationCurve curve = new AnimationCurve ();

	IEnumerator Start () {
		NavMeshAgent agent = GetComponent<NavMeshAgent> ();
		// Must be off, or the agent would cross links on its own and fight the coroutines below.
		agent.autoTraverseOffMeshLink = false;
		while (true) {
			if (agent.isOnOffMeshLink) {
				if (method == OffMeshLinkMoveMethod.NormalSpeed) {
					yield return StartCoroutine (NormalSpeed (agent));
				} else if (method == OffMeshLinkMoveMethod.Parabola) {
					yield return StartCoroutine (Parabola (agent, 2f, 2f));
				} else if (method == OffMeshLinkMoveMethod.Curve) {
					yield return StartCoroutine (Curve (agent, 0.5f));
				}
				// Without this call isOnOffMeshLink stays true and the loop would start the
				// traversal again next frame.
				agent.CompleteOffMeshLink ();
			}
			yield return null;
		}
	}

	IEnumerator NormalSpeed (NavMeshAgent agent) {
		Vector3 endPos = agent.currentOffMeshLinkData.endPos + Vector3.up * agent.baseOffset;
		while (agent.transform.position != endPos) {
			agent.transform.position = Vector3.MoveTowards (agent.transform.position, endPos, agent.speed * Time.deltaTime);
			yield return null;
		}
	}

	IEnumerator Parabola (NavMeshAgent agent, float height, float duration) {
		Vector3 startPos = agent.transform.position;
		Vector3 endPos = agent.currentOffMeshLinkData.endPos + Vector3.up * agent.baseOffset;
		float normalizedTime = 0f;
		while (normalizedTime < 1f) {
			// 4(t - t²) is 0 at both ends and 1 at t = 0.5, so with height 2 the arc peaks 2 units
			// above the straight line halfway through.
			float yOffset = height * 4f * (normalizedTime - normalizedTime * normalizedTime);
			agent.transform.position = Vector3.Lerp (startPos, endPos, normalizedTime) + yOffset * Vector3.up;
			Vector3 linkDirection = agent.currentOffMeshLinkData.endPos - agent.currentOffMeshLinkData.startPos;
			// Faces the agent 90 degrees to the left of the link direction while it travels.
			agent.transform.rotation = Quaternion.LookRotation (linkDirection) * Quaternion.Euler (0f, -90f, 0f);
			normalizedTime += Time.deltaTime / duration;
			yield return null;
		}
	}

	IEnumerator Curve (NavMeshAgent agent, float duration) {
		OffMeshLinkData data = agent.currentOffMeshLinkData;
		Vector3 startPos = agent.transform.position;
		Vector3 endPos = data.endPos + Vector3.up * agent.baseOffset;
		float normalizedTime = 0f;
		while (normalizedTime < 1f) {
			float yOffset = curve.Evaluate (normalizedTime);
			agent.transform.position = Vector3.Lerp (startPos, endPos, normalizedTime) + yOffset * Vector3.up;
			normalizedTime += Time.deltaTime / duration;
			yield return null;
		}
	}
}
