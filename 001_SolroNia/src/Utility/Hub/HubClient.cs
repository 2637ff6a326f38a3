/*
 * Keeps one SignalR connection to the ChatHub hub and turns its two broadcasts into
 * MessagingCenter messages on the UI thread. InitConnection tears down any previous connection,
 * starts a new one, registers the broadcast handlers and the state handler, then marks AppSettings
 * as connected. A failed start, or a later Disconnected state, starts a 120-second Device timer
 * that calls InitConnection again until AppSettings.IsConnectedTransferMessage is true. All state
 * is static, so every caller shares the one connection and its flags.
 */
using SolroNia.Model.Class.HubConnection;
using SolroNia.Utility.Const;
using SolroNia.Utility.Logs;
using Microsoft.AspNet.SignalR.Client;
using System;
using Xamarin.Forms;

namespace SolroNia.Utility.Hub
{
    internal class HubClient
    {
        #region Connection SignalR
        /// <summary>
        /// Replaced together with Connection on every InitConnection.
        /// </summary>
        protected static IHubProxy Proxy { get; set; }
        protected static HubConnection Connection { get; set; }
        /// <summary>
        /// Set true after a stop, a failure or a Disconnected state, and false once InitConnection
        /// finishes.
        /// </summary>
        protected static bool IsDisConnected { get; set; }
        /// <summary>
        /// Guards the catch in InitConnection against starting a second retry timer; the timer
        /// callback clears it once connected.
        /// </summary>
        protected static bool IsStartTimerReconnected { get; set; }
        #endregion

        #region Transfer message
        protected static bool IsExceptRefresh = true;
        /// <summary>
        /// One payload object is reused for both broadcasts, so a subscriber holding on to it sees
        /// later broadcasts overwrite its fields.
        /// </summary>
        private static ClsOnBroadCast ObBroadCast = new ClsOnBroadCast();
        /// <summary>
        /// Connected transfer message
        /// </summary>
        public static void InitConnection()
        {
            try
            {
                // With no service address configured, nothing connects and no retry is scheduled,
                // because this returns before the catch.
                if (string.IsNullOrEmpty(AppSettings.QOrderServiceAddress))
                {
                    return;
                }
                // StateChanged is unhooked before Stop so the old connection's Disconnected event
                // does not start a reconnect timer.
                if (Connection != null)
                {
                    try
                    {
                        IsDisConnected = true;
                        AppSettings.IsConnectedTransferMessage = false;
                        Connection.StateChanged -= Connection_StateChanged;
                        Connection.Stop(TimeSpan.FromSeconds(3.0));
                        Connection.Dispose();
                    }
                    catch (Exception xe)
                    {
                        // A teardown error is only logged; a new connection is still built below.
                        MireTraOderLogger.Error("InitConnection On HubClient [Stop and Dispose]", xe);
                    }
                }
                // The URL comes from UrlTransferMessage, not from the QOrderServiceAddress checked
                // above.
                Connection = new HubConnection(AppSettings.UrlTransferMessage);
                Proxy = Connection.CreateHubProxy("ChatHub");
                // A start that fails within the 5 seconds throws from Wait and reaches the catch
                // below, which schedules the retries.
                Connection.Start().Wait(5000);
                // broadcastMessage carries a table ID and a sale receipt ID, in that order.
                Proxy.On<string, string>("broadcastMessage", (from, message) =>
                {
                    OnBroadCastMessageForSaleReceipts(from, message);
                });
                // The sender value becomes TableNameAutoGetMenu; the message text is not used.
                Proxy.On<string, string>("broadcastMessageForGetMenu", (from, message) =>
                {
                    OnBroadCastMessageForGetMenu(from, message);
                });
                // Hooked only after a successful start, so earlier failures are handled by the
                // catch rather than by the event.
                Connection.StateChanged += Connection_StateChanged;
                IsDisConnected = false;
                AppSettings.IsConnectedTransferMessage = true;
                MireTraOderLogger.Info("InitConnection On HubClient: {0}", Connection.State.ToString());
            }
            catch (Exception ex)
            {
                IsDisConnected = true;
                AppSettings.IsConnectedTransferMessage = false;
                MireTraOderLogger.Error("InitConnection On HubClient", ex);
                if (!IsStartTimerReconnected)
                {
                    IsStartTimerReconnected = true;
                    StartTimerReConnectedTransferMessage();
                }
            }
        }

        /// <summary>
        /// Called by the retry timer; InitConnection catches its own errors, so this outer catch
        /// rarely runs.
        /// </summary>
        internal static void ConnectedTransferMessage()
        {
            try
            {
                InitConnection();
            }
            catch (Exception xe)
            {
                IsDisConnected = true;
                AppSettings.IsConnectedTransferMessage = false;
                MireTraOderLogger.Error("ConnectedTransferMessage On HubClient", xe);
            }
        }

        internal static void DisConnectedTransferMessage()
        {
            try
            {
                IsDisConnected = true;
                AppSettings.IsConnectedTransferMessage = false;
                // StateChanged is unhooked before Stop so a deliberate disconnect does not start
                // the retry timer.
                if (Connection != null)
                {
                    Connection.StateChanged -= Connection_StateChanged;
                    Connection.Stop(TimeSpan.FromSeconds(3.0));
                    Connection.Dispose();
                }
            }
            catch (Exception xe)
            {
                MireTraOderLogger.Error("DisConnectedTransferMessage On HubClient", xe);
            }
        }

        /// <summary>
        /// Handle event Reconnect when disconnected
        /// </summary>
        /// <param name="change"></param>
        private static void Connection_StateChanged(StateChange change)
        {
            // Only Disconnected reacts; other states are ignored. Unlike the catch in
            // InitConnection, this starts a timer without checking IsStartTimerReconnected.
            if (change.NewState == ConnectionState.Disconnected)
            {
                IsDisConnected = true;
                IsStartTimerReconnected = true;
                StartTimerReConnectedTransferMessage();
            }
        }

        /// <summary>
        /// Retry connecting every 120 seconds until connected
        /// </summary>
        private static void StartTimerReConnectedTransferMessage()
        {
            // The callback's return value decides whether Device.StartTimer fires again: true
            // while still disconnected, false once connected, which also clears the guard.
            // Example: a failed try at 120 s leaves the flag true, and the next try comes at 240
            // s.
            Device.StartTimer(TimeSpan.FromSeconds(120.0), () =>
            {
                ConnectedTransferMessage();
                IsStartTimerReconnected = !AppSettings.IsConnectedTransferMessage;
                return IsStartTimerReconnected;
            });
        }
        /// <summary>
        /// event broadcastMessage for SaleReceipts
        /// </summary>
        private static void OnBroadCastMessageForSaleReceipts(string tableID, string SaleReceiptID)
        {
            // SignalR handlers run off the UI thread, so the message is sent from the main thread
            // for subscribers that touch views.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (ObBroadCast == null)
                    {
                        ObBroadCast = new ClsOnBroadCast();
                    }
                    ObBroadCast.TableID = tableID;
                    ObBroadCast.SaleReceiptID = SaleReceiptID;
                    // Subscribers must use the ClsOnBroadCast sender type and this exact message
                    // name.
                    MessagingCenter.Send(ObBroadCast, "OnBroadCastMessageForSaleReceipts");
                }
                catch (Exception xe)
                {
                    MireTraOderLogger.Error("OnBroadCastMessageForSaleReceipts On HubClient", xe);
                }
            });
        }

        /// <summary>
        /// event broadcastMessage for Get Menu
        /// </summary>
        private static void OnBroadCastMessageForGetMenu(string from, string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (ObBroadCast == null)
                    {
                        ObBroadCast = new ClsOnBroadCast();
                    }
                    // Only TableNameAutoGetMenu is set; TableID and SaleReceiptID keep the values
                    // from the last sale receipt broadcast.
                    ObBroadCast.TableNameAutoGetMenu = from;
                    MessagingCenter.Send(ObBroadCast, "OnBroadCastMessageForGetMenu");
                }
                catch(Exception xe)
                {
                    MireTraOderLogger.Error("OnBroadCastMessageForGetMenu On HubClient", xe);
                }
            });
        }
        #endregion
    }
}
