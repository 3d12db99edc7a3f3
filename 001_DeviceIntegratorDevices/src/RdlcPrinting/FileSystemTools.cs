/*
 * Builds and applies Windows access rules for folders and files, centred on the Everyone (world
 * SID) group. The Set methods read a path's current ACL, add or replace an Everyone rule only when
 * a matching one is missing, and then write the ACL back. CreateDirSecurity builds a new folder
 * ACL in memory, and CreateDirectoryForEveryone applies it to the folder it creates. Folder rules
 * inherit to subfolders and files, while file rules carry no inheritance.
 */
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DeviceIntegrator.Devices.RdlcPrinting
{
    public class FileSystemTools {
        #region "Security"

        /// <summary>
        /// The folder must already exist. The ACL is written only when no explicit Everyone Allow
        /// rule with exactly these rights and container-plus-object inheritance is found.
        /// </summary>
        public static void SetDirSecurityForEveryone(string path, bool readWrite = true) {
            FileSystemRights fsr;
            DirectoryInfo di = new DirectoryInfo(path);
            DirectorySecurity ds = di.GetAccessControl();
            
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // True grants FullControl, including changing permissions and taking ownership. False
            // grants only listing, traversal and reading attributes and permissions.
            if (readWrite) fsr = FileSystemRights.FullControl;
            else fsr = FileSystemRights.ListDirectory | FileSystemRights.ReadExtendedAttributes | FileSystemRights.ExecuteFile| FileSystemRights.ReadAttributes | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize;

            // Only explicit rules are searched, so an identical inherited rule does not count.
            // Example: with readWrite false and an explicit Everyone FullControl rule present, no
            // match is found and the read-only rule is added. Adding never removes rights, so
            // FullControl remains.
            if (ds.GetAccessRules(true, false, typeof(SecurityIdentifier)).OfType<FileSystemAccessRule>()
                .FirstOrDefault(x => x.IdentityReference == everyone && x.FileSystemRights == fsr
                && x.InheritanceFlags == (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit)
                && x.AccessControlType == AccessControlType.Allow) == null) {
                ds.AddAccessRule(new FileSystemAccessRule(everyone, fsr,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                di.SetAccessControl(ds);
            }
        }

        /// <summary>
        /// The returned ACL is not tied to any path, and nothing changes on disk until a caller
        /// applies it.
        /// </summary>
        public static DirectorySecurity CreateDirSecurity(bool rw, bool addowner = false) {
            DirectorySecurity ds = new DirectorySecurity();
            
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // This set is narrower than the FullControl used by SetDirSecurityForEveryone.
            // Everyone may create, append, delete and edit attributes, but gets no
            // ChangePermissions, TakeOwnership or DeleteSubdirectoriesAndFiles.
            if (rw) {
                ds.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.ListDirectory | 
                    FileSystemRights.CreateFiles |
                    FileSystemRights.AppendData |
                    FileSystemRights.ReadExtendedAttributes | 
                    FileSystemRights.WriteExtendedAttributes |
                    FileSystemRights.ExecuteFile| 
                    FileSystemRights.ReadAttributes | 
                    FileSystemRights.WriteAttributes |
                    FileSystemRights.Delete |
                    FileSystemRights.ReadPermissions | 
                    FileSystemRights.Synchronize, 
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            } else {
                ds.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.ListDirectory | 
                    FileSystemRights.ReadExtendedAttributes | 
                    FileSystemRights.ExecuteFile| 
                    FileSystemRights.ReadAttributes | 
                    FileSystemRights.ReadPermissions | 
                    FileSystemRights.Synchronize, 
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            }

            // SYSTEM gets full control in both modes.
            AddSystem(ds);

            // The CREATOR OWNER rule is inherited as full control for whoever creates each child
            // item.
            if (addowner) {
                var creator = new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null);
                // Owner of the folder has full control.
                ds.AddAccessRule(new FileSystemAccessRule(creator, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));

                // Also give the current user's owner and user SIDs full control.
                var wiOwner = System.Security.Principal.WindowsIdentity.GetCurrent();
                // When the process runs as LocalSystem, the SYSTEM rule already covers it. Any
                // other identity gets its token owner and user SIDs added.
                if (!wiOwner.IsSystem) {
                    ds.AddAccessRule(new FileSystemAccessRule(wiOwner.Owner, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                       PropagationFlags.None, AccessControlType.Allow));
                    ds.AddAccessRule(new FileSystemAccessRule(wiOwner.User, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                       PropagationFlags.None, AccessControlType.Allow));

                }
            }
            return ds;
        }

        private static void AddSystem(DirectorySecurity sec) {
            var systemid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            sec.AddAccessRule(new FileSystemAccessRule(systemid, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
        }

        /// <summary>
        /// CreateDirectory does not fail on an existing path, so the built rules are applied to an
        /// existing folder too. The rules exist on Windows only; elsewhere the folder is only created.
        /// </summary>
        public static void CreateDirectoryForEveryone(string path, bool readWrite = true) {
            // DirectoryInfo only holds the path, so it can be built before the folder exists.
            DirectoryInfo di = new DirectoryInfo(path);
            Directory.CreateDirectory(path);
            if (System.OperatingSystem.IsWindows())
                di.SetAccessControl(CreateDirSecurity(readWrite, addowner: true));
        }

        /// <summary>
        /// File counterpart of SetDirSecurityForEveryone, whose rules carry no inheritance flags.
        /// On a file, the ListDirectory bit has the same value as ReadData, so the read-only mask
        /// still allows reading the contents.
        /// </summary>
        public static void SetFileSecurityForEveryone(string path, bool readWrite) {
            FileInfo fi = new FileInfo(path);
            FileSecurity fs = fi.GetAccessControl();
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            FileSystemRights fsr;
            if (readWrite) fsr = FileSystemRights.FullControl;
            else fsr = FileSystemRights.ListDirectory | FileSystemRights.ReadExtendedAttributes | FileSystemRights.ExecuteFile| FileSystemRights.ReadAttributes | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize;

            // Takes the first explicit Everyone rule of either type, Allow or Deny.
            var fa = fs.GetAccessRules(true, false, typeof(SecurityIdentifier)).OfType<FileSystemAccessRule>()
                .FirstOrDefault(y => y.IdentityReference == everyone);
            if (fa != null) {
                // An existing rule is kept when it is Allow and already holds every requested bit.
                // Otherwise SetAccessRule replaces Everyone's Allow rules with the new one.
                if ((fa.FileSystemRights & fsr) != fsr || (fa.InheritanceFlags & InheritanceFlags.None) != InheritanceFlags.None ||
                    fa.AccessControlType != AccessControlType.Allow) { 
                    fs.SetAccessRule(new FileSystemAccessRule(everyone,
                        fsr, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
                    fi.SetAccessControl(fs);
                }
            } else {
                // No explicit Everyone rule exists, so one is added and written back.
                fs.AddAccessRule(new FileSystemAccessRule(everyone,
                    fsr, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
                fi.SetAccessControl(fs);
            }
        }
        #endregion
    }

}
