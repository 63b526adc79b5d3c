/*
 * Removes a USB device driver's traces from a Windows machine. It first rewrites the access lists
 * of two device keys under HKLM\SYSTEM\CurrentControlSet\Enum\USB so the interactive user gets
 * full control. It then deletes those keys and the related class, interface and service keys, and
 * finally deletes the driver binary and any OEM INF/PNF pair whose text contains a fixed marker
 * word. Main runs only on NT-family Windows and creates one instance whose RemoveUDDriver drives
 * these steps in order. The permission steps use Win32 security calls through P/Invoke, the
 * deletions use the managed registry and file APIs, and most failures are either skipped silently
 * or printed while the run continues.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.IO;
using Microsoft.Win32;

namespace UDUninstall
{
	internal class UDUninstaller
	{
        /// <summary>
        /// Marshalled as six inline bytes with Pack=1, so the managed struct matches the native
        /// six-byte identifier authority that AllocateAndInitializeSid receives by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        struct SID_IDENTIFIER_AUTHORITY
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
            public byte[] Value; //Byte array is 6 bytes in size
            /// <summary>
            /// Chaining to this() zero-initialises the struct first, which lets the constructor
            /// assign only Value.
            /// </summary>
            public SID_IDENTIFIER_AUTHORITY(byte[] val) : this()
            {
                Value = val;
            }
        }

        /// <summary>
        /// Bits choose which parts of a security descriptor a call changes and combine with OR;
        /// SetSecurityInfo here gets DACL_SECURITY_INFORMATION alone, so owner, group and SACL are
        /// not touched.
        /// </summary>
        [Flags]
        enum SECURITY_INFORMATION : UInt32
        {
            OWNER_SECURITY_INFORMATION                  = 0x00000001,
            GROUP_SECURITY_INFORMATION                  = 0x00000002,
            DACL_SECURITY_INFORMATION                   = 0x00000004,
            SACL_SECURITY_INFORMATION                   = 0x00000008,
            UNPROTECTED_SACL_SECURITY_INFORMATION       = 0x10000000,
            UNPROTECTED_DACL_SECURITY_INFORMATION       = 0x20000000,
            PROTECTED_SACL_SECURITY_INFORMATION         = 0x40000000,
            PROTECTED_DACL_SECURITY_INFORMATION         = 0x80000000
        }

        /*
         * Access rights for registry keys.
         */
        [Flags]
        enum ACCESS_MASK : uint
        {
            /// <summary>
            /// Several names share a value (READ_CONTROL and the three
            /// STANDARD_RIGHTS_READ/WRITE/EXECUTE entries, and the desktop and window-station
            /// rights overlap each other), so ToString on a combined mask may print any of the
            /// aliases.
            /// </summary>
            DELETE                     = 0x00010000,
            READ_CONTROL               = 0x00020000,
            WRITE_DAC                  = 0x00040000,
            WRITE_OWNER                = 0x00080000,
            SYNCHRONIZE                = 0x00100000,
            STANDARD_RIGHTS_REQUIRED   = 0x000F0000,
            STANDARD_RIGHTS_READ       = 0x00020000,
            STANDARD_RIGHTS_WRITE      = 0x00020000,
            STANDARD_RIGHTS_EXECUTE    = 0x00020000,
            STANDARD_RIGHTS_ALL        = 0x001F0000,
            SPECIFIC_RIGHTS_ALL        = 0x0000FFFF,
            ACCESS_SYSTEM_SECURITY     = 0x01000000,
            MAXIMUM_ALLOWED            = 0x02000000,
            GENERIC_READ               = 0x80000000,
            GENERIC_WRITE              = 0x40000000,
            GENERIC_EXECUTE            = 0x20000000,
            GENERIC_ALL                = 0x10000000,
            DESKTOP_READOBJECTS        = 0x00000001,
            DESKTOP_CREATEWINDOW       = 0x00000002,
            DESKTOP_CREATEMENU         = 0x00000004,
            DESKTOP_HOOKCONTROL        = 0x00000008,
            DESKTOP_JOURNALRECORD      = 0x00000010,
            DESKTOP_JOURNALPLAYBACK    = 0x00000020,
            DESKTOP_ENUMERATE          = 0x00000040,
            DESKTOP_WRITEOBJECTS       = 0x00000080,
            DESKTOP_SWITCHDESKTOP      = 0x00000100,
            WINSTA_ENUMDESKTOPS        = 0x00000001,
            WINSTA_READATTRIBUTES      = 0x00000002,
            WINSTA_ACCESSCLIPBOARD     = 0x00000004,
            WINSTA_CREATEDESKTOP       = 0x00000008,
            WINSTA_WRITEATTRIBUTES     = 0x00000010,
            WINSTA_ACCESSGLOBALATOMS   = 0x00000020,
            WINSTA_EXITWINDOWS         = 0x00000040,
            WINSTA_ENUMERATE           = 0x00000100,
            WINSTA_READSCREEN          = 0x00000200,
            WINSTA_ALL_ACCESS          = 0x0000037F,
            /// <summary>
            /// Equals STANDARD_RIGHTS_REQUIRED (0x000F0000) ORed with the low bits 0x3F; it is the
            /// right granted by the ACE built in the setPermissions methods.
            /// </summary>
            KEY_ALL_ACCESS             = 0x000F003F,
        }

        /// <summary>
        /// Inheritance bits for an ACE; OBJECT_INHERIT_ACE and CONTAINER_INHERIT_ACE together mark
        /// the granted right as inheritable by child keys.
        /// </summary>
        [Flags]
        enum ACE_FLAGS : uint
        {
            OBJECT_INHERIT_ACE	   = 0x01,
            CONTAINER_INHERIT_ACE  = 0x2
        }

		/// <summary>
		/// Values go straight to SetSecurityInfo as an int, so each must equal the native constant;
		/// the code here passes SE_REGISTRY_KEY.
		/// </summary>
		enum SE_OBJECT_TYPE : int
		{
		  SE_UNKNOWN_OBJECT_TYPE = 0,
		  SE_FILE_OBJECT         = 1,
		  SE_SERVICE             = 2,
		  SE_PRINTER             = 3,
		  SE_REGISTRY_KEY        = 4,
		  SE_LMSHARE             = 5,
		  SE_KERNEL_OBJECT       = 6,
		  SE_WINDOW_OBJECT       = 7,
		  SE_DS_OBJECT           = 8,
		  SE_DS_OBJECT_ALL       = 9 ,
		  SE_PROVIDER_DEFINED_OBJECT = 10 ,
		  SE_WMIGUID_OBJECT      = 11,
          SE_REGISTRY_WOW64_32KEY = 12
		} ;

		/// <summary>
		/// Absolute-format descriptor laid out field by field in order, with pointer fields sized
		/// to the process, for InitializeSecurityDescriptor and SetSecurityDescriptorDacl to fill
		/// by reference.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct SECURITY_DESCRIPTOR  {
			public byte revision ;
			public byte size ;
			public short control ;
			public IntPtr owner ;
			public IntPtr group ;
			public IntPtr sacl ;
			public IntPtr dacl ;
    }

        /// <summary>
        /// ACL_REVISION is used both to initialise the ACL and as the ACE revision in
        /// AddAccessAllowedAceEx, keeping the two equal.
        /// </summary>
        private const UInt32 ACL_REVISION = 2;
        private const UInt32 ACL_REVISION_DS = 4;

        private const UInt32 SECURITY_DESCRIPTOR_REVISION = 1;
        /// <summary>
        /// Sole sub-authority of the SID built from the ntAuthority bytes in the setPermissions
        /// methods.
        /// </summary>
        private const UInt32 SECURITY_INTERACTIVE_RID = 4;

        /// <summary>
        /// Predefined root handle passed to RegOpenKeyEx; unchecked is needed because 0x80000002
        /// exceeds int.MaxValue and would not otherwise convert to int.
        /// </summary>
        private IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));

        [DllImport("advapi32.dll")]
        static extern UInt32 RegSetKeySecurity(
              HandleRef hKey,
              UInt32 SecurityInformation,
              IntPtr pSecurityDescriptor);

        /// <summary>
        /// Returns 0 on success and a Win32 error code otherwise; the callers treat any nonzero
        /// value as a key that cannot be opened and give up.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern int RegOpenKeyEx(
              IntPtr hKey,
              string subKey,
              uint options,
              int sam,
              out IntPtr phkResult);

        [DllImport("advapi32.dll")]
        static extern int RegCloseKey(IntPtr hKey);

		/// <summary>
		/// Allocates a SID with nSubAuthorityCount sub-authorities taken from the leading
		/// dwSubAuthority arguments; the result is released with FreeSid.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError=true)]
		static extern bool AllocateAndInitializeSid(
		  ref SID_IDENTIFIER_AUTHORITY pIdentifierAuthority,
		  byte nSubAuthorityCount,
		  int dwSubAuthority0,
		  int dwSubAuthority1,
		  int dwSubAuthority2,
		  int dwSubAuthority3,
		  int dwSubAuthority4,
		  int dwSubAuthority5,
		  int dwSubAuthority6,
		  int dwSubAuthority7,
		  out IntPtr pSid);

		[DllImport("advapi32.dll")]
		static extern UInt32 GetLengthSid(IntPtr pSid);

		[DllImport("advapi32.dll")]
		static extern IntPtr FreeSid(IntPtr pSid);

		/// <summary>
		/// Writes an empty ACL header into the caller's byte array in place, which is why the array
		/// is marked [In, Out].
		/// </summary>
		[DllImport("advapi32.dll", SetLastError=true)]
		static extern bool InitializeAcl(
			[In, Out] byte[] pAcl,
			UInt32 nAclLength,
			UInt32 dwAclRevision	  );

		[DllImport("advapi32.dll", SetLastError=true)]
		static extern bool AddAccessAllowedAce(
		IntPtr pAcl,
		UInt32 dwAceRevision,
		ACCESS_MASK AccessMask,
		IntPtr pSid);

		/// <summary>
		/// Appends an allow ACE to the ACL held in the array and returns false if the ACE does not
		/// fit in the space left.
		/// </summary>
		[DllImport("advapi32.dll")]
		static extern bool AddAccessAllowedAceEx(
			[In, Out] byte[] pAcl,
			UInt32 dwAceRevision,
			ACE_FLAGS AceFlags,
			ACCESS_MASK AccessMask,
			IntPtr pSid	);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool InitializeSecurityDescriptor(
            ref SECURITY_DESCRIPTOR pSecurityDescriptor,
            UInt32 dwRevision);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool SetSecurityDescriptorDacl(
            ref SECURITY_DESCRIPTOR sd,
            bool daclPresent,
            IntPtr dacl,
            bool daclDefaulted);
        

		/// <summary>
		/// The DACL goes in as the managed byte array holding the built ACL; the null owner, group
		/// and SACL pointers pair with DACL_SECURITY_INFORMATION so only the DACL changes.
		/// </summary>
		[DllImport("advapi32.dll", CharSet=CharSet.Auto)]
		static extern UInt32 SetSecurityInfo(
			IntPtr hKey,
			SE_OBJECT_TYPE ObjectType,
			SECURITY_INFORMATION SecurityInfo,
			IntPtr psidOwner,
			IntPtr psidGroup,
            [In, Out] byte[] pDacl,
			IntPtr pSacl
			);

		/// <summary>
		/// The platform name is compared as a string, so any platform other than Win32NT (for
		/// example Win32Windows or Unix) prints a message and exits before anything is changed.
		/// </summary>
		[STAThread]
		static void Main( string[] args )
        {
            if (Environment.OSVersion.Platform.ToString().CompareTo("Win32NT") != 0)
            {
                Console.WriteLine("OS version: " + Environment.OSVersion.Platform.ToString() + "unsupported");
                return;
            }
			// The returned int is not used here; RemoveUDDriver always returns 0.
			UDUninstaller Uninstaller = new UDUninstaller();
			Uninstaller.RemoveUDDriver();
		}

        /// <summary>
        /// Both setPermissions calls run first so the interactive user holds full control of the
        /// two device keys before deleteKeys tries to remove them; file removal comes last and does
        /// not depend on the registry steps.
        /// </summary>
        int RemoveUDDriver()
        {
            setPermissions3();
            setPermissions9();
            deleteKeys();
            removeOEMINFfiles();
            return 0;
        }

        /// <summary>
        /// Deletes five fixed key trees under HKLM, each in its own try so one failure does not
        /// stop the rest; DeleteSubKeyTree throws ArgumentException for a missing key, which is
        /// ignored, and any other exception, such as access denied, is printed.
        /// </summary>
        void deleteKeys()
        {
            RegistryKey localmachine; // System.Microsoft.Win32.Registry.LocalMachine

            localmachine = Microsoft.Win32.Registry.LocalMachine;
            // Attempt to delete the registry key trees
            try
            {
                localmachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0003");
            }
            catch( ArgumentException )
            {
                // Key doesn't exist, continue on
            }
            catch( Exception e )
            {
                Console.WriteLine( "Exception: " + e.ToString() + " when deleting SYSTEM\\CurrentControlSet\\Enum\\USB\\Vid_0cd5&Pid_0003" );
            }
            try
            {
                localmachine.DeleteSubKeyTree( @"SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0009" );
            }
            catch( ArgumentException )
            {
                // Key doesn't exist, continue on
            }
            catch( Exception e )
            {
                Console.WriteLine( "Exception: " + e.ToString() + " when deleting SYSTEM\\CurrentControlSet\\Enum\\USB\\Vid_0cd5&Pid_0009" );
            }
            try
            {
                localmachine.DeleteSubKeyTree( @"SYSTEM\\CurrentControlSet\\Control\\DeviceClasses\\{486602d3-1c1f-4f02-bc84-d7421a30d1b6}" );
            }
            catch( ArgumentException )
            {
                // Key doesn't exist, continue on
            }
            catch( Exception e )
            {
                Console.WriteLine( "Exception: " + e.ToString() + " when deleting system\\CurrentControlSet\\ControlControl\\DeviceClasses\\{486602D3-1C1F-4f02-BC84-D7421A30D1B6}" );
            }
            try
            {
                localmachine.DeleteSubKeyTree( @"SYSTEM\\CurrentControlSet\\Control\\Class\\{486602D3-1C1F-4F02-BC84-D7421A30D1B6}" );
            }
            catch( ArgumentException )
            {
                // Key doesn't exist, continue on
            }
            catch( Exception e )
            {
                Console.WriteLine( "Exception: " + e.ToString() + " when deleting system\\CurrentControlSet\\Control\\Class\\{486602D3-1C1F-4f02-BC84-D7421A30D1B6}" );
            }
            try
            {
                // Registry key names are matched case-insensitively, so the lowercase system
                // prefix reaches the same key as SYSTEM.
                localmachine.DeleteSubKeyTree( @"system\CurrentControlSet\Services\LJ_Usb" );
            }
            catch( ArgumentException )
            {
                // Key doesn't exist, continue on
            }
            catch( Exception e )
            {
                Console.WriteLine( "Exception: " + e.ToString() + " when deleting HKLM\\system\\CurrentControlSet\\Services\\LJ_Usb" );
            }
        }
		/// <summary>
        /// Sets the permissions for the registry key with PID 0003 so it can be deleted
		/// </summary>
		void setPermissions3()
		{
			// First, get the HKLM\SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0003 key
			String regKey = @"SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0003";
			// Opens the key with WRITE_DAC only, the right SetSecurityInfo needs to replace the
			// DACL.
			IntPtr phkResult;
            int result = 0;
            
            result = RegOpenKeyEx( HKEY_LOCAL_MACHINE, regKey, 0, (int)ACCESS_MASK.WRITE_DAC, out phkResult);
			// A nonzero result, such as for a key that does not exist, returns before the try, so
			// the finally never closes a handle that was not opened.
			if(result != 0)
            {
                return;
            }
			// At this point, the handle to the key has been obtained.

			IntPtr pSid = IntPtr.Zero;
			// pSid starts as IntPtr.Zero so the finally frees it only when
			// AllocateAndInitializeSid actually produced one.
			try
			{
				// This is for the interactive users SID
				byte[] ntAuthority = new byte[6] {0, 0, 0, 0, 0, 5};
				SID_IDENTIFIER_AUTHORITY pIdentifierAuthority = new SID_IDENTIFIER_AUTHORITY(ntAuthority);

				// With a sub-authority count of 1, only the first dwSubAuthority value is read;
				// the seven trailing zeros just fill the fixed signature.
				if(!AllocateAndInitializeSid(
                      ref pIdentifierAuthority,
					  1,
					  (int)SECURITY_INTERACTIVE_RID,
					  0,
					  0,
					  0,
					  0,
					  0,
					  0,
					  0,
					  out pSid)
					  )
                {
                    return;
                }
			
				byte [] pAcl;
				uint aclLength;

				// The ACL buffer is a fixed 28 bytes that must hold the header plus the one ACE;
				// if it were too small, AddAccessAllowedAceEx would return false and the method
				// would return with the key unchanged.
				aclLength = 28;
				pAcl = new byte[aclLength];
                // InitializeAcl writes only the header; the ACL holds no ACE until
                // AddAccessAllowedAceEx appends the grant.
                if(!InitializeAcl(pAcl, aclLength,  ACL_REVISION))
                {
                    return;
                }

				// Add the access-allowed ACE
                if(!AddAccessAllowedAceEx(pAcl, ACL_REVISION,
					ACE_FLAGS.OBJECT_INHERIT_ACE |
					ACE_FLAGS.CONTAINER_INHERIT_ACE,
                   ACCESS_MASK.KEY_ALL_ACCESS, pSid))
                {
                    return;
                }

				// Initialize a security descriptor.
				SECURITY_DESCRIPTOR sd = new SECURITY_DESCRIPTOR();
				if(!InitializeSecurityDescriptor(
					ref sd,
					SECURITY_DESCRIPTOR_REVISION ))
				{
                    return;
				}
				// Add the ACL to the security descriptor.
				if(!SetSecurityDescriptorDacl(
					ref sd,
					true,     // bDaclPresent flag
					IntPtr.Zero,   // pDacl
					true))    // bDaclDefaulted
				{
                    return;
				}
				// Replaces the whole DACL of the opened key with pAcl, so the ACEs the key had
				// before are dropped and the single inheritable KEY_ALL_ACCESS grant to the
				// interactive SID remains; the status code is kept in result.
				result = (int)SetSecurityInfo(phkResult,SE_OBJECT_TYPE.SE_REGISTRY_KEY,SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,IntPtr.Zero,IntPtr.Zero,pAcl,IntPtr.Zero);
			}
			finally
			{
				// The SID and the key handle are released on every path out, early returns included.
				if (pSid != IntPtr.Zero) FreeSid(pSid);
				RegCloseKey(phkResult);
			}
        }
        /// <summary>
        /// Sets the permissions for the registry key with PID 0009 so it can be deleted
        /// </summary>
        void setPermissions9()
        {
            // First, get the HKLM\SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0009 key
            String regKey = @"SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0009";
            IntPtr phkResult;
            int result = 0;

            // Mirrors setPermissions3 step for step and differs only in the key path, so a change
            // to how the ACL is built in one needs the same change in the other to keep them
            // alike.
            result = RegOpenKeyEx(HKEY_LOCAL_MACHINE, regKey, 0, (int)ACCESS_MASK.WRITE_DAC, out phkResult);
            if (result != 0)
                return;
            // At this point, the handle to the key has been obtained.

            IntPtr pSid = IntPtr.Zero;
            try
            {
                // This is for the interactive users SID
                byte[] ntAuthority = new byte[6] { 0, 0, 0, 0, 0, 5 };
                SID_IDENTIFIER_AUTHORITY pIdentifierAuthority = new SID_IDENTIFIER_AUTHORITY(ntAuthority);

                if (!AllocateAndInitializeSid( ref pIdentifierAuthority, 1, (int)SECURITY_INTERACTIVE_RID,
                                                0, 0, 0, 0, 0, 0, 0, out pSid)) return;

                byte[] pAcl;
                uint aclLength;

                // Same fixed 28-byte ACL buffer as in setPermissions3, holding the header and one
                // ACE.
                aclLength = 28;
                pAcl = new byte[aclLength];
                if (!InitializeAcl(pAcl, aclLength, ACL_REVISION))
                    return;

                // Add the access-allowed ACE
                if (!AddAccessAllowedAceEx(pAcl, ACL_REVISION, ACE_FLAGS.OBJECT_INHERIT_ACE |
                    ACE_FLAGS.CONTAINER_INHERIT_ACE, ACCESS_MASK.KEY_ALL_ACCESS, pSid)) 
                    return;

                // Initialize a security descriptor.
                SECURITY_DESCRIPTOR sd = new SECURITY_DESCRIPTOR();
                if (!InitializeSecurityDescriptor(ref sd, SECURITY_DESCRIPTOR_REVISION)) return;
                // Add the ACL to the security descriptor.
                if (!SetSecurityDescriptorDacl(ref sd, true, IntPtr.Zero, true)) return;
                result = (int)SetSecurityInfo(phkResult, SE_OBJECT_TYPE.SE_REGISTRY_KEY, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION, IntPtr.Zero, IntPtr.Zero, pAcl, IntPtr.Zero);
            }
            finally
            {
                // The SID and the key handle are released on every path out, early returns included.
                if (pSid != IntPtr.Zero) FreeSid(pSid);
                RegCloseKey(phkResult);
            }
        }

        /// <summary>
        /// Deletes the driver .sys file from SYSTEM32\DRIVERS under %windir%, then scans
        /// %windir%\inf\OEM0.inf upward and deletes each INF whose text contains the marker word,
        /// together with its .pnf companion.
        /// </summary>
        void removeOEMINFfiles()
        {
            String oeminfName = "";
            // Counts every missing OEM file, not only consecutive ones, because it is never reset
            // inside the loop.
            int notFoundCount = 0;
            // If windir is unset, this is null and the paths below begin with a backslash, so they
            // resolve against the root of the current drive.
            String windir = System.Environment.GetEnvironmentVariable("windir");
            
            // Try and find the LabJackusb.inf files
            // Go through the OEMnnnn.inf files until they aren't found
            // for 20 OEMnnnn.inf's starting from 0.
            try
            {
                File.Delete(windir + @"\SYSTEM32\DRIVERS\LabJackusb.sys");
            }
            catch (FileNotFoundException)
            {
                // If the file isn't there, it doesn't matter to anything
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Unknown exception when deleting LabJackusb.sys: " + e.ToString());
            }
            // Stops after 500 indices or at the 20th miss, whichever comes first. Example: if OEM0
            // to OEM9 exist and OEM10 onward are missing, the misses at 10 through 29 reach 20 and
            // the loop breaks at i = 29; gaps between existing files also count toward the 20.
            for(int i = 0; i < 500; i++)
            {
                // filename is always windir + \INF\OEMi.inf
                oeminfName = windir + @"\inf\OEM" + i + ".inf";
                try
                {
                    // Need to open the file
                    FileStream fs = new FileStream(oeminfName, FileMode.Open, FileAccess.Read);
                    StreamReader reader = new StreamReader(fs);
                    // The whole INF is read into one string before searching, using StreamReader's
                    // default encoding detection.
                    string inf = reader.ReadToEnd();
                    reader.Close();
                    fs.Close();
                    // IndexOf(string) is a case-sensitive, culture-sensitive substring search over
                    // the whole text, so any INF that merely mentions the word also matches.
                    if (inf.IndexOf("LabJack") != -1)
                    {
                        // It's the right INF, delete it and it's pnf
                        File.Delete(oeminfName);
                        // The precompiled .pnf of the same index is removed with its INF;
                        // File.Delete does not throw when that file is absent.
                        File.Delete(windir + @"\inf\OEM" + i + ".pnf");
                    }
                }
                catch(FileNotFoundException)
                {
                    // If this keeps up a lot, quit looking
                    notFoundCount++;
                    if (notFoundCount == 20)
                        break;
                }
                catch(Exception e)
                {
                    // Other failures, such as access denied on a protected INF, are printed, and
                    // the scan moves to the next index without counting a miss.
                    Console.Out.WriteLine("Unknown exception when deleting "
                                                + oeminfName + ": " + e.ToString());
                }
            }
        }
	}
}
