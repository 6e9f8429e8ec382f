/*
 * Collects the subject, body, attachment paths and recipients, then on Show or ShowDialog copies
 * them into Simple MAPI structures: the recipient and file arrays go into unmanaged memory, and
 * the message itself is marshalled by the call. MAPISendMail opens the compose window, and the
 * unmanaged arrays are freed afterwards, also when the call fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Renletec.Common.Utility.Mapi
{
    /// <summary>
    /// A mail handed to the system's mail client through Simple MAPI (MAPISendMail of MAPI32.DLL),
    /// which opens it for the user to edit and send.
    /// </summary>
    public class MailMessage
    {
        /// <summary>
        /// Simple MAPI values: MAPI_LOGON_UI lets the client ask for a logon, MAPI_DIALOG shows the
        /// message for editing instead of sending it at once, and MAPI_TO marks a To recipient.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;
        private const int SUCCESS_SUCCESS = 0;
        /// <summary>
        /// Send treats this code, the user closing the window unsent, like success.
        /// </summary>
        private const int MAPI_USER_ABORT = 1;

        public MailMessage()
        {
        }

        public MailMessage(string subject)
        {
            Subject = subject;
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Paths of the files to attach.
        /// </summary>
        public ICollection<string> Files { get; } = new List<string>();

        public RecipientCollection Recipients { get; } = new RecipientCollection();

        /// <summary>
        /// Adds each address of a list separated by ';' or ','.
        /// </summary>
        public void AddRecepients(string addresses)
        {
            // The split drops empty pieces and the check drops blank ones, e.g. "a@x; ;b@y" gives
            // "a@x" and "b@y".
            foreach (var address in addresses.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(address))
                    Recipients.Add(new Recipient(address.Trim()));
            }
        }

        /// <summary>
        /// Opens the mail in the mail client's own window.
        /// </summary>
        public void Show() => Send(IntPtr.Zero);

        /// <summary>
        /// Opens the mail as a dialog owned by the active window of this program.
        /// </summary>
        public void ShowDialog() => Send(GetActiveWindow());

        /// <summary>
        /// Throws MapiException unless the mail client took the message or the user cancelled it.
        /// </summary>
        private void Send(IntPtr owner)
        {
            // Without a display name the address doubles as the name; the "SMTP:" prefix gives
            // MAPI the address type.
            var recipients = Recipients.Select(r => new MapiRecipDesc
            {
                recipClass = MAPI_TO,
                name = r.DisplayName ?? r.Address,
                address = "SMTP:" + r.Address
            }).ToArray();
            // A position of -1 keeps the attachment out of the body text.
            var files = Files.Select(f => new MapiFileDesc { position = -1, path = f }).ToArray();
            // MapiMessage is a class, so the call receives a pointer to its marshalled copy;
            // fields left unset go as null or zero.
            var message = new MapiMessage
            {
                subject = Subject,
                noteText = Body,
                recipCount = recipients.Length,
                recips = ToArrayPtr(recipients),
                fileCount = files.Length,
                files = ToArrayPtr(files)
            };
            try
            {
                var error = MAPISendMail(IntPtr.Zero, owner, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                if (error != SUCCESS_SUCCESS && error != MAPI_USER_ABORT)
                    throw new MapiException(error);
            }
            finally
            {
                // Runs also when MAPISendMail fails or MapiException is thrown, so the arrays are
                // freed on every path.
                FreeArrayPtr<MapiRecipDesc>(message.recips, recipients.Length);
                FreeArrayPtr<MapiFileDesc>(message.files, files.Length);
            }
        }

        /// <summary>
        /// Copies the items end to end into one unmanaged block, e.g. two items of size s take 2s
        /// bytes with the second at ptr + s; an empty array gives a zero pointer, matching a count
        /// of 0.
        /// </summary>
        private static IntPtr ToArrayPtr<T>(T[] items)
        {
            if (items.Length == 0)
                return IntPtr.Zero;
            var size = Marshal.SizeOf(typeof(T));
            var ptr = Marshal.AllocHGlobal(size * items.Length);
            for (var i = 0; i < items.Length; ++i)
                Marshal.StructureToPtr(items[i], ptr + i * size, false);
            return ptr;
        }

        /// <summary>
        /// Frees the strings each element holds before the block itself; needs the same T and count
        /// ToArrayPtr used, and ignores a zero pointer.
        /// </summary>
        private static void FreeArrayPtr<T>(IntPtr ptr, int count)
        {
            if (ptr == IntPtr.Zero)
                return;
            var size = Marshal.SizeOf(typeof(T));
            for (var i = 0; i < count; ++i)
                Marshal.DestroyStructure(ptr + i * size, typeof(T));
            Marshal.FreeHGlobal(ptr);
        }

        #region Simple MAPI
        /// <summary>
        /// Field order and ANSI strings follow the Simple MAPI layout that MAPISendMail reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();
        #endregion
    }
}
