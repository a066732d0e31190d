/*
 * Returns to the title once the inspector-set Timeout elapses; AddTo cancels the pending timer if
 * this object is destroyed first.
 */
namespace Renlenia {
  using System;
  using Davinci.Unity;
  using UnityEngine;
  using UniRx;

  public class Caution : MyMonoBehaviour {
    [SerializeField] private float Timeout;

    void Start() {
      Alarm.timer(Timeout).Subscribe(_ => {
        SceneCoordinator.Instance.toTitle();
      }).AddTo(this);
    }
  }

}
