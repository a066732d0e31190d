// Stand-in for the PlayMaker state-machine component: an FSM's name and its named variables; no states run.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public string FsmName;

    public Dictionary<string, object> Variables = new Dictionary<string, object>();
}
