using System.Linq;
using UnityEngine;

namespace Renlenia
{
    public static class PlayMakerHelper
    {
        /// <summary>
        /// Sets a variable of the object's FSM named fsmName; an object without that FSM throws.
        /// </summary>
        public static void setVariables(GameObject go, string fsmName, string variableName, object value)
        {
            go.GetComponents<PlayMakerFSM>().First(x => x.FsmName == fsmName).Variables[variableName] = value;
        }
    }
}
