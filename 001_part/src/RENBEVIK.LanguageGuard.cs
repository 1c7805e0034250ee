/*
 * Deletes duplicate copies of the language library under the plugins folder, but only when a copy
 * matching the known replacement hash is present. Each copy matching the original hash is copied
 * once into a backup folder, the backup is verified, its path relative to plugins is appended to a
 * list, the copy is hashed again, and only then deleted. TargetDLLs is empty and Patch does
 * nothing, so no assembly is patched.
 */
using BepInEx;
using BepInEx.Logging;
using Mono.Cecil;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

public static class LanguageGuard {
    private const string ForkHash = "DE9FB5B03B7EA55845AB4E8427A795EEA913A993AEE116EC963C455C5F9A8D9D";
    private const string OriginalHash = "C621853D719622CB045F614C1BCC251189F0AE71F1AE8D2A7C88AB40098ACD8A";

    public static IEnumerable<string> TargetDLLs {
        get { return new string[0]; }
    }
    public static void Patch(AssemblyDefinition assembly) {
        return;
    }

    public static void Initialize() {
        try {
            Guard(Paths.BepInExRootPath);
        } catch (Exception e) {
            Console.WriteLine("[RENBEVIK LanguageGuard] ERROR: " + e);
        }
    }

    public static void Guard(string root) {
        string pluginsPath = Path.Combine(root, "plugins");
        if (!Directory.Exists(pluginsPath)) {
            return;
        }

        string[] candidates = Directory.GetFiles(pluginsPath, "R2API.Language.dll", SearchOption.AllDirectories);

        string fork = null;
        foreach (string file in candidates) {
            // Only the first match is kept, yet every candidate is still hashed.
            if (Hash(file) == ForkHash && fork == null) {
                fork = file;
            }
        }

        if (fork == null) {
            Console.WriteLine("[RENBEVIK LanguageGuard] Tested RENBEVIK binary not found; no changes.");
            return;
        }

        foreach (string file in candidates) {
            if (Hash(file) != OriginalHash) {
                continue;
            }

            string backupDir = Path.Combine(root, "RENBEVIK-LanguageGuard-backup");
            Directory.CreateDirectory(backupDir);

            // The backup is named by its hash, so every original copy shares one backup file;
            // later copies skip the copy step and only re-verify it.
            string backupFile = Path.Combine(backupDir, OriginalHash + ".dll.backup");
            if (!File.Exists(backupFile)) {
                File.Copy(file, backupFile, false);
            }
            // A throw here ends the whole loop: copies already deleted stay deleted and the rest
            // stay in place.
            if (Hash(backupFile) != OriginalHash) {
                throw new IOException("Backup verification failed; original remains in place.");
            }

            // With plugins at "C:\g\plugins", the file "C:\g\plugins\R2API\R2API.Language.dll"
            // gives "R2API\R2API.Language.dll".
            string relativePath = file.Substring(pluginsPath.TrimEnd(Path.DirectorySeparatorChar).Length + 1);
            File.AppendAllText(Path.Combine(backupDir, "restore-paths.txt"), relativePath + Environment.NewLine);

            if (Hash(file) != OriginalHash) {
                throw new IOException("Original changed during backup; left in place.");
            }

            File.Delete(file);
            Console.WriteLine("[RENBEVIK LanguageGuard] Backed up known duplicate: " + relativePath);
        }
    }

    /// <summary>
    /// Returns uppercase hex with dashes removed, matching the format of the two hash constants.
    /// </summary>
    private static string Hash(string path) {
        using (SHA256 sha = SHA256.Create()) {
            using (FileStream stream = File.OpenRead(path)) {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
}
