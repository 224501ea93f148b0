using System;
using PyramidCRMConnect.Properties;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PyramidCRMConnect
{
    /// <summary>
    /// Replaces files in InstallFolder with newer ones from the UpdateFolder registered under the
    /// add-in's CLSID. InstallFolder must be set before use.
    /// </summary>
    class UpdateManager
    {
        public string InstallFolder;
        string updateFolder;

        public UpdateManager()
        {
            string classKey = "HKEY_CLASSES_ROOT\\CLSID\\" + typeof(Connect).GUID.ToString("B") + "\\InProcServer32";
            // An absent UpdateFolder value yields "", which turns updates off.
            updateFolder = (string)Microsoft.Win32.Registry.GetValue(classKey, "UpdateFolder", "");
        }

        public bool TryToUpdateSingleFile(string filename)
        {
            if (updateFolder == "") return false;

            string target = Path.Combine(InstallFolder, filename);
            string source = Path.Combine(updateFolder, filename);

            // Only a strictly newer source replaces the target. A missing file reports a 1601
            // timestamp, so a missing target is always replaced and a missing source never
            // replaces anything.
            if (File.GetLastWriteTime(target) >= File.GetLastWriteTime(source)) return false;    // Same version - no need to replace.

            // A file in use can often be renamed but not overwritten, so moving it aside frees the
            // name.
            string oldfile = Path.Combine(InstallFolder, "OLD_" + Path.GetRandomFileName());
            try
            {
                // A failed move is ignored, and the copy below is still attempted.
                File.Move(target, oldfile);
            }
            catch (Exception)
            {
            }

            try
            {
                File.Copy(source, target);
            }
            catch (Exception)
            {
                try // Rename the old file back again,..
                {
                    File.Move(oldfile, target);
                }
                catch (Exception)
                {
                }

                return false;
            }

            return true;
        }

        public void TryToRemoveOldTmpFiles()
        {
            try
            {
                // Removes OLD_ files left by earlier updates. Files that are still locked stay
                // until a later call.
                foreach (string oldfile in Directory.GetFiles(InstallFolder, "OLD_*.*"))
                {
                    try
                    {
                        File.Delete(oldfile);
                    }
                    catch (Exception)
                    {
                        // No problem if this fails, we can try to remove it again at next start-up.
                    }
                }
            }
            catch (Exception)
            {
                // Vi lämnar vissa läckage efter oss hela tiden, så det är ingen dum idé att återkomma och ta bort dem senare.
            }
        }
    }
}
