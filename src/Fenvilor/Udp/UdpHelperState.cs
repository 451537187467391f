/*
 * Runs UdpHelper's connection lifecycle as a set of states: disconnected, connected and receiving.
 * UdpHelper forwards each public call to its current state object. The base class rejects every
 * operation by passing an UdpHelperIllegalStateException that names the current state to onError,
 * and each nested state overrides only the calls it supports. Transitions go through
 * UdpHelper.Instance.ChangeState with a state built by the factory methods, which all share the
 * GameObject that holds the sender and receiver components. Connect must come before StartRecieve
 * or SendCmd succeed, and Disconnect removes the components again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Fenvilor.Udp
{

    /// <summary>
    /// UdpHelperの状態クラス
    /// </summary>
    public class UdpHelperState
    {
        /// <summary>
        /// The GameObject set by the factory methods; the sender and receiver components are added
        /// to it and destroyed from it.
        /// </summary>
        protected GameObject target;

        public class UdpHelperIllegalStateException : Exception
        {
            public UdpHelperIllegalStateException(string message) : base(message)
            {

            }
        }

        private class DisconnectState : UdpHelperState
        {
            public override void Connect(Action onSuccess = null, Action<Exception> onError = null)
            {
                // The state switches to connected straight away, but onSuccess waits in a
                // coroutine until both new components report IsInit.
                var reciever = target.AddComponent<goUdpReceive>();
                var sender = target.AddComponent<goUdpSend>();

                UdpHelper.Instance.Reciever = reciever;
                UdpHelper.Instance.Sender = sender;

                UdpHelper.Instance.ChangeState(CreateConnectedState(target));

                // The coroutine is started on UdpHelper because a state object is not a
                // MonoBehaviour and cannot run one itself.
                UdpHelper.Instance.StartCoroutine(WaitConnectCoroutine(sender, reciever, onSuccess));
            }

            IEnumerator WaitConnectCoroutine(goUdpSend sender, goUdpReceive reciever, Action onSuccess)
            {
                // This polls once per frame, and onSuccess is never called if either component
                // never reports IsInit.
                while (sender.IsInit == false || reciever.IsInit == false)
                {
                    yield return null;
                }

                if (onSuccess != null)
                {
                    onSuccess();
                }

            }

        }

        private class ConnectedState : UdpHelperState
        {
            public override void Disconnect(Action onSuccess, Action<Exception> onError)
            {
                var helper = UdpHelper.Instance;
                // Clearing the OnRecieved subscribers means the next StartRecieve begins with only
                // the handler it adds.
                helper.ResetRecieveAction();

				goUdpSend sender = helper.Sender;
				// The gear stop goes to the command port and the transfer stop to the transfer
				// port, both immediately and before the receiver is aborted and the components
				// destroyed.
				sender.SendImmediate(new goUdpSend.CommandInfo(
						UdpHelper.CmdGearStop, 
						UdpHelper.DefaultPort), 
						new goUdpSend.CommandInfo(
						UdpHelper.CmdTransferStop, 
						UdpHelper.TransferCmdPort));

				goUdpReceive reciever = helper.Reciever;
                reciever.Abort();

                // DestroyImmediate removes both components within this call, and the helper's
                // references are then nulled so no later call reaches a destroyed component.
                GameObject.DestroyImmediate(reciever);
                GameObject.DestroyImmediate(helper.Sender);

                helper.Reciever = null;
                helper.Sender = null;

                helper.ChangeState(CreateDisconnectState(target));

                if (onSuccess != null)
                {
                    onSuccess();
                }
            }

            public override void StartRecieve(Action<byte[]> onRecieved, Action<Exception> onError)
            {
                UdpHelper.Instance.OnRecieved += onRecieved;
                // CreateRecievingState runs before ChangeState, so the transfer-start command it
                // sends still goes through this connected state.
                UdpHelper.Instance.ChangeState(CreateRecievingState(target));
            }

            public override void SendCmd(byte cmd, int port, Action onSuccess, Action<Exception> onError)
            {
                UdpHelper.Instance.Sender.Send(cmd, port, onSuccess);
            }
        }

        private class RecievingState : UdpHelperState
        {
            public override void Disconnect(Action onSuccess, Action<Exception> onError)
            {
                var helper = UdpHelper.Instance;
                goUdpSend sender = helper.Sender;
                sender.SendImmediate(new goUdpSend.CommandInfo(
                        UdpHelper.CmdGearStop,
                        UdpHelper.DefaultPort),
                        new goUdpSend.CommandInfo(
                        UdpHelper.CmdTransferStop,
                        UdpHelper.TransferCmdPort));

                helper.ResetRecieveAction();

                goUdpReceive reciever = helper.Reciever;
                reciever.Abort();

                GameObject.DestroyImmediate(reciever);
                GameObject.DestroyImmediate(helper.Sender);

                helper.Reciever = null;
                helper.Sender = null;

                helper.ChangeState(CreateDisconnectState(target));

                if (onSuccess != null)
                {
                    onSuccess();
                }
            }

            /// <summary>
            /// UdpHelper.Update calls this every frame, and it delivers at most one JPEG per call,
            /// only when the receiver reports a change.
            /// </summary>
            public override void Recieve(Action<byte[]> onRecieved)
            {
                goUdpReceive reciever = UdpHelper.Instance.Reciever;

                if (reciever.IsJpgChange())
                {
                    byte[] buf = reciever.GetJpgData(true);
                    onRecieved(buf);
                }
            }

            public override void StopRecieve(Action onSuccess, Action<Exception> onError)
            {
                // The transfer stop is sent without waiting for it to finish, and onSuccess runs
                // right after the switch back to connected.
                UdpHelper.Instance.SendCmdTransferStop(null);
                UdpHelper.Instance.ResetRecieveAction();

                UdpHelper.Instance.ChangeState(CreateConnectedState(target));

                if (onSuccess != null)
                {
                    onSuccess();
                }
            }

            public override void SendCmd(byte cmd, int port, Action onSuccess, Action<Exception> onError)
            {
                UdpHelper.Instance.Sender.Send(cmd, port, onSuccess);
            }
        }

        /// <summary>
        /// Default for each operation: report an illegal-state exception through onError, or do
        /// nothing when onError is null.
        /// </summary>
        public virtual void Connect(Action onSuccess = null, Action<Exception> onError = null) {
            if (onError != null)
            {
                onError(new UdpHelperIllegalStateException("current state is " + GetType().Name));
            }
        }

        public virtual void Disconnect(Action onSuccess = null, Action<Exception> onError = null)
        {
            if (onError != null)
            {
                onError(new UdpHelperIllegalStateException("current state is " + GetType().Name));
            }
        }

        public virtual void StartRecieve(Action<byte[]> onRecieved = null, Action<Exception> onError = null)
        {
            if (onError != null)
            {
                onError(new UdpHelperIllegalStateException("current state is " + GetType().Name));
            }
        }

        /// <summary>
        /// The base Recieve is empty, so UdpHelper's per-frame call has no effect outside the
        /// receiving state.
        /// </summary>
        public virtual void Recieve(Action<byte[]> onRecieved)
        {
        }

        public virtual void StopRecieve(Action onSuccess = null, Action<Exception> onError = null)
        {
            if (onError != null)
            {
                onError(new UdpHelperIllegalStateException("current state is " + GetType().Name));
            }
        }

        public virtual void SendCmd(byte cmd, int port, Action onSuccess = null, Action<Exception> onError = null)
        {
            if (onError != null)
            {
                onError(new UdpHelperIllegalStateException("current state is " + GetType().Name));
            }
        }

        public static UdpHelperState CreateDisconnectState(GameObject obj)
        {
            UdpHelperState state = new DisconnectState();

            state.target = obj;

            return state;
        }

        public static UdpHelperState CreateConnectedState(GameObject obj)
        {
            UdpHelperState state = new ConnectedState();

            state.target = obj;

            return state;
        }

        public static UdpHelperState CreateRecievingState(GameObject obj)
        {
            // Building this state also sends transfer start to TransferCmdPort, and once that send
            // finishes it sends a gear stop to the default port.
            UdpHelper.Instance.SendCmdTransferStart(() =>
            {
                UdpHelper.Instance.SendCmdStop(null);
            });

            UdpHelperState state = new RecievingState();

            state.target = obj;
            return state;
        }
    }


}
