/// <summary>
/// How AgentLinkMover crosses a link.
/// </summary>
public enum OffMeshLinkMoveMethod
{
    NormalSpeed,
    Parabola,
    Curve
}
