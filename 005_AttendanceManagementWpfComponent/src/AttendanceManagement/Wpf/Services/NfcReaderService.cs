using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace AttendanceManagement.Wpf.Services
{
    /// <summary>
    /// Reads NFC card UIDs through the system's PC/SC API (winscard.dll); the card reader itself is
    /// a device outside this program. A background loop polls every reader for a card and reads its
    /// UID with the GET DATA command (FF CA 00 00 00). Events come on the dispatcher of the thread
    /// that called Start, so handlers may touch controls; none is raised after Stop. Of the started
    /// instances, only the most recently started one raises CardDetected.
    /// </summary>
    public class NfcReaderService
    {
        private const uint ScopeUser = 0, ShareShared = 2, ProtocolT0 = 1, ProtocolT1 = 2, LeaveCard = 0;
        private const int NoReadersAvailable = unchecked((int)0x8010002E);
        private static readonly byte[] GetUidCommand = { 0xFF, 0xCA, 0x00, 0x00, 0x00 };

        public event EventHandler<string>? CardDetected;
        public event EventHandler<string>? StatusChanged;

        private CancellationTokenSource? _cts;
        private Dispatcher? _dispatcher;
        private static readonly List<NfcReaderService> Running = new();

        public void Start()
        {
            if (_cts != null) return;
            _dispatcher = Dispatcher.CurrentDispatcher;
            Running.Add(this);
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            Task.Run(() => Poll(token));
        }

        public void Stop()
        {
            _cts?.Cancel();
            _cts = null;
            Running.Remove(this);
        }

        private void Poll(CancellationToken token)
        {
            IntPtr context = IntPtr.Zero;
            string? status = null, lastUid = null;
            void SetStatus(string text)
            {
                if (text == status) return;
                status = text;
                Raise(token, false, text);
            }

            try
            {
                do
                {
                    if (context == IntPtr.Zero && SCardEstablishContext(ScopeUser, IntPtr.Zero, IntPtr.Zero, out context) != 0)
                    {
                        context = IntPtr.Zero;
                        SetStatus("Smart card service not available.");
                        continue;
                    }

                    var buffer = new char[2048];
                    int length = buffer.Length;
                    int rc = SCardListReaders(context, null, buffer, ref length);
                    if (rc != 0)
                    {
                        // Any error but "no readers" may mean the service restarted: start afresh.
                        if (rc != NoReadersAvailable)
                        {
                            SCardReleaseContext(context);
                            context = IntPtr.Zero;
                        }
                        lastUid = null;
                        SetStatus("No card reader found.");
                        continue;
                    }

                    // The list is a multi-string: names separated by '\0', ending with an empty one.
                    string? uid = null;
                    foreach (var reader in new string(buffer, 0, length).Split('\0', StringSplitOptions.RemoveEmptyEntries))
                        if ((uid = ReadUid(context, reader)) != null) break;

                    SetStatus("Ready. Tap a card.");
                    // A card left on the reader is reported once; it counts again after it is lifted.
                    if (uid != null && uid != lastUid)
                        Raise(token, true, uid);
                    lastUid = uid;
                }
                while (!token.WaitHandle.WaitOne(300));
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException)
            {
                SetStatus("Card reader not supported on this system.");
            }
            finally
            {
                if (context != IntPtr.Zero) SCardReleaseContext(context);
            }
        }

        /// <summary>
        /// The UID as upper-case hex without separators, or null when there is no card or it did
        /// not answer with 90 00.
        /// </summary>
        private static string? ReadUid(IntPtr context, string reader)
        {
            if (SCardConnect(context, reader, ShareShared, ProtocolT0 | ProtocolT1, out var card, out var protocol) != 0)
                return null;
            try
            {
                var request = new IoRequest { Protocol = protocol, Length = (uint)Marshal.SizeOf<IoRequest>() };
                var response = new byte[258];
                int length = response.Length;
                if (SCardTransmit(card, ref request, GetUidCommand, GetUidCommand.Length, IntPtr.Zero, response, ref length) != 0
                    || length <= 2 || response[length - 2] != 0x90 || response[length - 1] != 0x00)
                    return null;
                return Convert.ToHexString(response, 0, length - 2);
            }
            finally
            {
                SCardDisconnect(card, LeaveCard);
            }
        }

        /// <summary>
        /// Queued to the UI thread; a call still queued when Stop runs is dropped there.
        /// </summary>
        private void Raise(CancellationToken token, bool cardDetected, string value) =>
            _dispatcher!.InvokeAsync(() =>
            {
                if (!token.IsCancellationRequested && (!cardDetected || Running[^1] == this))
                    (cardDetected ? CardDetected : StatusChanged)?.Invoke(this, value);
            });

        [StructLayout(LayoutKind.Sequential)]
        private struct IoRequest
        {
            public uint Protocol;
            public uint Length;
        }

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint scope, IntPtr reserved1, IntPtr reserved2, out IntPtr context);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr context);

        [DllImport("winscard.dll", EntryPoint = "SCardListReadersW", CharSet = CharSet.Unicode)]
        private static extern int SCardListReaders(IntPtr context, string? groups, [In, Out] char[] readers, ref int length);

        [DllImport("winscard.dll", EntryPoint = "SCardConnectW", CharSet = CharSet.Unicode)]
        private static extern int SCardConnect(IntPtr context, string reader, uint shareMode, uint protocols, out IntPtr card, out uint activeProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr card, uint disposition);

        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr card, ref IoRequest sendPci, byte[] send, int sendLength, IntPtr recvPci, byte[] receive, ref int receiveLength);
    }
}
