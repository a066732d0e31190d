/*
 * Forwards the open call to the Lobi SDK's OpenLobi, adding nothing.
 */
namespace Renlenia
{
    /// <summary>
    /// Lobi への入口
    /// </summary>
    public static class LobiBridge
    {
        public static void openLobi()
        {
            Kayac.Lobi.SDK.LobiCoreBridge.OpenLobi();
        }
    }
}
