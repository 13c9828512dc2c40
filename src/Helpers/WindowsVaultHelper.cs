/*
 * Deletes every credential in the current user's Windows credential store whose user name equals
 * the given name, ignoring case. It enumerates all credentials with a "*" filter and copies each
 * one's user name, target name and type into managed objects. It frees the native buffer before it
 * calls CredDeleteW for each match, so no deletion touches memory it is still reading. A failed
 * enumeration or deletion becomes a Win32Exception, and a failed deletion leaves any later matches
 * in place.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    ///     This class used for deleting the Non-roaming stored credentials.
    /// </summary>
    public class WindowsVaultHelper
    {
        /// <summary>
        ///     Native Credential for storing credentials.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NATIVECREDENTIAL
        {
#pragma warning disable SA1401 // Fields must be private
            /// <summary>
            /// flags.
            /// </summary>
            public uint Flags;

            /// <summary>
            /// type of credentilas.
            /// </summary>
            public CRED_TYPE Type;

            /// <summary>
            /// targetname with passed credentilas.
            /// </summary>
            public string TargetName;

            /// <summary>
            /// comment.
            /// </summary>
            public string Comment;

            /// <summary>
            /// LastWritten.
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;

            /// <summary>
            /// Credential Size.
            /// </summary>
            public uint CredentialBlobSize;

            /// <summary>
            /// Blob credentials.
            /// </summary>
            public IntPtr CredentialBlob;

            /// <summary>
            /// Persisted Crednetials.
            /// </summary>
            // ReSharper disable once MemberCanBePrivate.Local
            public CRED_PERSIST Persist;

            /// <summary>
            /// Attributes count.
            /// </summary>
            public uint AttributeCount;

            /// <summary>
            /// Attributes.
            /// </summary>
            public IntPtr Attributes;

            /// <summary>
            /// Targeted Alias.
            /// </summary>
            public string TargetAlias;

            /// <summary>
            /// Passed UseName.
            /// </summary>
            public string UserName;
#pragma warning restore SA1401 // Fields must be private
        }

        /// <summary>
        ///     Credential attribute.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct CREDENTIAL_ATTRIBUTE
        {
            /// <summary>
            /// Keyword.
            /// </summary>
            private string Keyword;

            /// <summary>
            /// flags.
            /// </summary>
            private uint Flags;

            /// <summary>
            /// ValueSize.
            /// </summary>
            private uint ValueSize;

            /// <summary>
            /// Value.
            /// </summary>
            private IntPtr Value;
        }

        /// <summary>
        ///     Credential Type.
        /// </summary>
        public enum CRED_TYPE : uint
        {
            /// <summary>
            /// generic.
            /// </summary>
            GENERIC = 0x01,

            /// <summary>
            /// type - domain password.
            /// </summary>
            DOMAIN_PASSWORD = 0x02,

            /// <summary>
            /// type - domain certificate
            /// </summary>
            DOMAIN_CERTIFICATE = 0x03,

            /// <summary>
            /// type - domain visible password
            /// </summary>
            // ReSharper disable once UnusedMember.Global
            DOMAIN_VISIBLE_PASSWORD = 0x04,

            /// <summary>
            /// generic certificate.
            /// </summary>
            // ReSharper disable once UnusedMember.Global
            GENERIC_CERTIFICATE = 0x05,

            /// <summary>
            /// Domain Extended.
            /// </summary>
            DOMAIN_EXTENDED = 0x06,

            /// <summary>
            /// type - maximum
            /// </summary>
            // ReSharper disable once UnusedMember.Global
            MAXIMUM = 0x07,

            /// <summary>
            /// type - maximum plus
            /// </summary>
            MAXIMUM_EX = MAXIMUM + 1000
        }

        /// <summary>
        ///     Persisting Credentails.
        /// </summary>
        // ReSharper disable once UnusedMember.Local
        public enum CRED_PERSIST : uint
        {
            /// <summary>
            /// session.
            /// </summary>
            // ReSharper disable once MemberCanBePrivate.Global
            SESSION = 1,

            /// <summary>
            /// Local machine.
            /// </summary>
            // ReSharper disable once UnusedMember.Global
            // ReSharper disable once MemberCanBePrivate.Global
            LOCAL_MACHINE = 2,

            /// <summary>
            /// Enterprise
            /// </summary>
            // ReSharper disable once UnusedMember.Global
            ENTERPRISE = 3
        }

        /// <summary>
        ///     Credential Info.
        /// </summary>
        private class CredInfo
        {
#pragma warning disable SA1401 // Fields must be private
            /// <summary>
            /// User name.
            /// </summary>
            public string Username;

            /// <summary>
            /// Target Name.
            /// </summary>
            public string TargetName;

            /// <summary>
            /// Crednetials type.
            /// </summary>
            // ReSharper disable once MemberCanBePrivate.Local
            public CRED_TYPE Type;
#pragma warning restore SA1401 // Fields must be private
        }

        /// <summary>
        /// Enumerate the passed credentials
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        // ReSharper disable once BuiltInTypeReferenceStyle
        // ReSharper disable once IdentifierTypo
        public static extern int CredEnumerateW(string filter, uint flags, out uint count, out IntPtr credentialArray);

        /// <summary>
        /// Free the passed credentials.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int CredFree(
            IntPtr credentialArray);

        /// <summary>
        /// Deletes the provided credentials.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        // ReSharper disable once BuiltInTypeReferenceStyle
        // ReSharper disable once IdentifierTypo
        public static extern int CredDeleteW(string targetName, uint type, uint flags);
  
        /// <summary>
        ///     This function used to delete the provided users from Non-Roaming Credentails.
        /// </summary>
        /// <param name="username">Username.</param>
        public void FindAndDeleteVaultUser(string username)
        {
            // Filter
            string filter = "*";
            // Set by CredEnumerateW to the number of entries in the returned pointer array.
            uint count;
            // Receives the address of an array of count pointers, each to a native credential. The
            // system owns this block, and it must be released with CredFree.
            IntPtr credentialArrayPointer;
            // Zero is passed to both CredEnumerateW and CredDeleteW.
            uint flags = 0;

            // Enumerating Saved Credentials
            if (WindowsVaultHelper.CredEnumerateW(filter, flags, out count, out credentialArrayPointer) == 0)
            {
                // CredEnumerateW returns nonzero on success. When the store holds no credentials,
                // it fails with a not-found error, so an empty store also throws here.
                throw new Win32Exception(
                    Marshal.GetLastWin32Error(),
                    "CredEnumerate returned error code [ " + Marshal.GetLastWin32Error().ToString() + "]");
            }

            // Walks the array through a separate copy, so credentialArrayPointer still holds the
            // block's start for CredFree.
            IntPtr pointer = credentialArrayPointer;

            // Storing all the cedential info into the list.
            List<CredInfo> listOfCreds = new List<CredInfo>();

            // The int index is compared against the uint count, so both are widened to long and
            // the comparison stays correct.
            for (int i = 0; i < count; i++)
            {
                // NATIVECREDENTIAL is a class, which lets PtrToStructure fill this existing
                // instance. A struct could not be passed to that overload.
                var credential = new NATIVECREDENTIAL();

                // ReadIntPtr reads the current slot to get one credential's address. The
                // sequential Unicode layout lets the native fields map onto this class, and its
                // strings are copied into managed strings.
                Marshal.PtrToStructure(Marshal.ReadIntPtr(pointer), credential);

                // Only these three fields are kept. Because they are managed copies, they stay
                // valid after the native block is freed.
                listOfCreds.Add(new CredInfo { Username = credential.UserName, TargetName = credential.TargetName, Type = credential.Type });
                
                // Point to next credential.
                pointer += Marshal.SizeOf(typeof(IntPtr));
            }

            // Releasing the memory pointer where credentials are stored
            WindowsVaultHelper.CredFree(credentialArrayPointer);

            // By this point the native buffer has been released, so only the managed list is used
            // from here on.
            foreach (CredInfo cred in listOfCreds)
            {
                if (string.Equals(cred.Username, username, StringComparison.InvariantCultureIgnoreCase))
                {
                    // A credential is identified by its target name and type together. The enum is
                    // cast back to the uint the API takes.
                    if (WindowsVaultHelper.CredDeleteW(cred.TargetName, (uint)cred.Type, flags) == 0)
                    {
                        // Stops at the first failure. Credentials deleted before it stay deleted,
                        // and later matches are left untouched.
                        throw new Win32Exception(
                        Marshal.GetLastWin32Error(), "CredDeleteW returned error code [ " + Marshal.GetLastWin32Error().ToString() + "]");
                    }
                }
            }
        }
    }
}
