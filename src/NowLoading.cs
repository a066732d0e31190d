/*
 * A single wait-indicator flag set by show and cleared by hide; calls don't nest, so one hide
 * clears two shows.
 */
using Davinci.Unity.Utils;

namespace Renlenia
{
    /// <summary>
    /// 通信中表示
    /// </summary>
    public class NowLoading : UniqueComponent<NowLoading>
    {
        public bool IsShown { get; private set; }

        public void show()
        {
            IsShown = true;
        }

        public void hide()
        {
            IsShown = false;
        }
    }
}
