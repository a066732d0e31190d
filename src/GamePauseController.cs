/*
 * Keeps one static list of Pausable objects and calls OnPause or OnResume on each of them. Both
 * calls walk a copy made by ToList, so a handler may add or remove entries during the walk.
 */
using System.Collections.Generic;
using System.Linq;

namespace Renlenia
{
    /// <summary>
    /// ゲームポーズの対象をまとめて止めたり動かしたりする
    /// </summary>
    public static class GamePauseController
    {
        private static readonly List<Pausable> pausables = new List<Pausable>();

        public static void add(Pausable pausable)
        {
            pausables.Add(pausable);
        }

        public static void remove(Pausable pausable)
        {
            pausables.Remove(pausable);
        }

        public static void pause()
        {
            pausables.ToList().ForEach(x => x.OnPause());
        }

        public static void resume()
        {
            pausables.ToList().ForEach(x => x.OnResume());
        }
    }
}
