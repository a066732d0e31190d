using System.Linq;
using Davinci.Unity.Utils;
using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// The mission's field: the phase points and generate points are its children.
    /// </summary>
    public class GameField : UniqueComponent<GameField>
    {
        public GameObject getSpawnPhase()
        {
            // A field without a Spawn point throws.
            return GetComponentsInChildren<PhasingPoint>().First(x => x.Type == PhasingPoint.PhaseType.Spawn).gameObject;
        }
    }
}
