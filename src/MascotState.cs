/// <summary>
/// The fish-store mascot: ready to start a sale, running a sale, or on a break. Saved in "mascotData".
/// </summary>
public enum MascotState
{
    Ready,
    Sale,
    Break
}
