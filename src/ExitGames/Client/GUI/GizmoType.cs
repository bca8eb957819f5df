/*
 * Gizmo shapes: wire or solid sphere and cube, values 0 to 3.
 */
namespace ExitGames.Client.GUI
{
    /// <summary>
    /// Available gizmo types.
    /// </summary>
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube,
    }
}
