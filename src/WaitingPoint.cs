namespace Renlenia
{
    /// <summary>
    /// A point in the field where something waits for its phase.
    /// </summary>
    public class WaitingPoint : Davinci.Unity.MyMonoBehaviour
    {
    }
}
