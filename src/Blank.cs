/*
 * Frees unused assets and forces a garbage collection on wake, then switches to the Prologue scene
 * with a fade transition once a 0.5 timer fires.
 */
namespace Renlenia {

  using System;
  using Davinci.Unity;
  using UnityEngine;

  public class Blank : MyMonoBehaviour {
    private void Awake() {
      Resources.UnloadUnusedAssets();
      GC.Collect();
    }

    void Start() {
      Alarm.timer(0.5f).Subscribe(_ => {
        SceneCoordinator.Instance.changeScene("Prologue", "Transitions/SMFadeTransition");
      });
    }
  }

}
