/*
 * Lets a game object be paused: OnPause disables the enabled Behaviours found under it and
 * OnResume re-enables just those. Each instance registers with GamePauseController in Awake and
 * unregisters when its object is destroyed.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Renlenia
{
    /**
     * ゲームポーズの対象となるクラスが継承すべきクラスです
     */
    public class Pausable : Davinci.Unity.MyMonoBehaviour
    {
        private List<Behaviour> Pausing
        {
            get;
            set;
        }

        private void Awake()
        {
            GamePauseController.add(this);
        }

        private void Start()
        {
            gameObject.OnDestroyAsObservable().Subscribe(_ => GamePauseController.remove(this));
        }

        public virtual void OnPause()
        {
            // A non-null list means the object is already paused, so a repeated pause keeps the
            // first record.
            if (Pausing != null)
            {
                return;
            }

            // ToList forces the Select to run now, because its lambda is what disables each
            // Behaviour.
            Pausing = GetComponentsInChildren<Behaviour>()
            .Where(x => x.enabled == true)
            .Select(x =>
            {
                x.enabled = false;
                return x;
            })
            .ToList();
        }

        public virtual void OnResume()
        {
            if (Pausing == null)
            {
                return;
            }

            Pausing.ForEach(delegate(Behaviour x)
            {
                x.enabled = true;
            });

            Pausing = null;
        }
    }
}
