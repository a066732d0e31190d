/*
 * Shares one Photon master server connection among any number of holders through a static use
 * count. An instance created while the count is zero asks the static LazyConnectable to connect,
 * and disposing the last holder disconnects. LazyConnectable folds Photon's detailed peer states
 * into three State values. When a connect is requested while Photon is still disconnecting, it
 * waits for Disconnected before connecting. Each instance is also an observable that reports once
 * whether the connection came up or dropped, and it disposes itself when the shared state becomes
 * Disconnected.
 */
using System;
using UniRx;
using UnityEngine;
using Davinci.Unity.Utils;

namespace Renlenia
{
    /// <summary>
    /// マッチングサーバへの接続 (参照カウントあり)
    /// </summary>
    internal class SharedMasterServerConnection : IDisposable, IObservable<SharedMasterServerConnection.State>
    {
        private class LazyConnectable
        {
            /// <summary>
            /// Set while a reconnect waits for Photon to finish disconnecting. Status then reports
            /// Connecting for the disconnected states, so watchers do not read that gap as a drop.
            /// </summary>
            private bool isLazyConnecting = false;

            private IObservable<PeerState> photonPeerStateChangedObservable;

            public LazyConnectable()
            {
                // Emits when Photon's detailed state changes. connect uses it to wait for the
                // first Disconnected.
                photonPeerStateChangedObservable = this.ObserveEveryValueChanged(
                    _ => PhotonNetwork.connectionStateDetailed
                );

                photonPeerStateChangedObservable
                    .Subscribe(_ => debugLogStatus());
            }

            public State Status
            {
                get
                {
                    switch (PhotonNetwork.connectionStateDetailed)
                    {
                        /* 非接続中（切断後再接続要求）*/
                        case PeerState.Uninitialized:
                        case PeerState.PeerCreated:
                        case PeerState.DisconnectingFromMasterserver:
                        case PeerState.Disconnecting:
                        case PeerState.Disconnected:
                        case PeerState.DisconnectingFromNameServer:
                            if (isLazyConnecting)
                            {
                                return State.Connecting;
                            }

                            return State.Disconnected;

                        /* 接続作業中 */
                        case PeerState.Queued:
                        case PeerState.Authenticated:
                        case PeerState.ConnectingToMasterserver:
                        case PeerState.ConnectingToNameServer:
                        case PeerState.ConnectedToNameServer:
                        case PeerState.Authenticating:
                            return State.Connecting;

                        /* 接続済 */
                        case PeerState.JoinedLobby:
                        case PeerState.ConnectingToGameserver:
                        case PeerState.ConnectedToGameserver:
                        case PeerState.Joining:
                        case PeerState.Joined:
                        case PeerState.Leaving:
                        case PeerState.DisconnectingFromGameserver:
                        case PeerState.QueuedComingFromGameserver:
                        case PeerState.ConnectedToMaster:
                            return State.Connected;
                    }
                    // Any state not listed above counts as Disconnected.
                    return State.Disconnected;
                }
            }

            private void debugLogStatus()
            {
            }

            public void connect()
            {
                switch (PhotonNetwork.connectionStateDetailed)
                {
                    /* 切断後は回線が切り替わるまで時間がかかるので、その間に再接続要求されたら待つ */
                    case PeerState.DisconnectingFromMasterserver:
                    case PeerState.Disconnecting:
                    case PeerState.DisconnectingFromNameServer:
                        // A pending deferred connect already reports Connecting, so a second
                        // request while disconnecting adds no second wait.
                        if (Status != State.Connecting)
                        {
                            isLazyConnecting = true;
                            var subscriptionDisposable = new CompositeDisposable();
                            photonPeerStateChangedObservable
                                .Where(a => a == PeerState.Disconnected)
                                .First()
                                .Subscribe(_ =>
                                {
                                    // Once Photon reports Disconnected, the deferred connect runs
                                    // once, and First ends the watch after that value.
                                    connectCore();
                                    isLazyConnecting = false;
                                    subscriptionDisposable.Dispose();
                                })
                                .AddTo(subscriptionDisposable);
                        }

                        break;
                    /* そうでない場合は、だめなら繋がらない、成功してないなら成功する。成功したあとは既に接続されている。 */
                    default:
                        // Outside the disconnecting states, a connect is issued only when Photon
                        // is not already connected.
                        if (!PhotonNetwork.connected)
                        {
                            connectCore();
                        }

                        break;
                }
            }

            public void disconnect()
            {
                // PhotonNetwork.Disconnect is called only when the coarse connection state is not
                // already disconnected.
                switch (PhotonNetwork.connectionState)
                {
                    case ConnectionState.disconnected:
                        break;
                    default:
                        Debug.Log("calling PhotonNetwork.Disconnect()");
                        PhotonNetwork.Disconnect();
                        debugLogStatus();
                        break;
                }
            }

            public IObservable<State> stateChangedAsObservable()
            {
                // Watchers see Connecting, Connected or Disconnected, never the raw peer states.
                return this.ObserveEveryValueChanged(a => a.Status);
            }
        }

        private static readonly LazyConnectable lazyConnectable = new LazyConnectable();

        private static void connectCore()
        {
            // The offline reservation is consumed by one connect. Later connects go online again
            // unless reserveOfflineMode is called again.
            if (IsReserveOfflineMode)
            {
                PhotonNetwork.offlineMode = true;
                IsReserveOfflineMode = false;
            }
            else
            {
                // Online connects take the player name and authentication user id from the gv
                // user, so that user must be set before a connect is issued.
                PhotonNetwork.autoJoinLobby = false;
                PhotonNetwork.playerName = UniqueComponent<gv>.Instance.user.UserName;
                PhotonNetwork.AuthValues =
                    new AuthenticationValues(UniqueComponent<gv>.Instance.user.Id.ToString());
                PhotonNetwork.ConnectUsingSettings(GameConfig.getPhotonVersion());
            }
        }

        /// <summary>
        /// Shared by all instances. For example, creating A then B moves it from 0 to 1 (connect)
        /// to 2. Disposing A then B moves it from 2 to 1 to 0 (disconnect).
        /// </summary>
        private static int useCount;
        private IObservable<State> selfObservable;
        private IDisposable errorDisconnectInternalObserverDisposable;

        private static bool IsReserveOfflineMode { get; set; }

        public bool IsDisposed { get; private set; }

        public SharedMasterServerConnection()
        {
            if (useCount++ == 0)
            {
                lazyConnectable.connect();
            }

            // Only Connected or Disconnected pass, and First ends each subscription after that
            // single value, so subscribers learn the outcome and then complete.
            selfObservable = lazyConnectable
                .stateChangedAsObservable()
                .Where(a => a == State.Connected || a == State.Disconnected)
                .First();

            // When the shared state becomes Disconnected, this instance disposes itself, releasing
            // its share of the use count.
            errorDisconnectInternalObserverDisposable = lazyConnectable
                .stateChangedAsObservable()
                .Where(a => a == State.Disconnected)
                .First()
                .Subscribe(_ => Dispose());
        }

        ~SharedMasterServerConnection()
        {
            Dispose();
        }

        public State Status
        {
            // A disposed instance reports Disconnected even while other holders keep the shared
            // connection up.
            get { return IsDisposed ? State.Disconnected : lazyConnectable.Status; }
        }

        public bool IsConnecting
        {
            get { return Status == State.Connecting; }
        }

        public bool IsConnected
        {
            get { return Status == State.Connected; }
        }

        public bool IsDisconnected
        {
            get { return Status == State.Disconnected; }
        }

        public void Dispose()
        {
            // The guard lets the count drop once per instance, even if the disconnect watcher, a
            // caller and the finalizer all call Dispose.
            if (!IsDisposed)
            {
                IsDisposed = true;
                errorDisconnectInternalObserverDisposable.Dispose();
                errorDisconnectInternalObserverDisposable = null;

                if (--useCount == 0)
                {
                    lazyConnectable.disconnect();
                }
            }
        }

        public IDisposable Subscribe(IObserver<State> observer)
        {
            return selfObservable.Subscribe(observer);
        }

        public enum State
        {
            Connecting,
            Connected,
            Disconnected
        }

        /// <summary>
        /// Only sets a flag. It changes nothing until connectCore next runs, which happens only
        /// when a connect is actually issued.
        /// </summary>
        public static void reserveOfflineMode()
        {
            IsReserveOfflineMode = true;
        }
    }
}
