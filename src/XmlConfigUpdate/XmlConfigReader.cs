/*
 * Loads an XML document, keeps one node chosen by XPath as the root for later queries, and uses
 * that node to list entries newer than a given version and to download and swap in listed files.
 * TryLoad or TryLoadConfig must run first. Until a node is found, rootNode is null and every
 * reader returns an empty string or false. The query methods catch their own exceptions and return
 * their empty result instead. DownloadUpdates writes files under basePath, which defaults to the
 * application's startup folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Xml;

namespace XmlConfigUpdate
{
    class XmlConfigReader
    {
        private string basePath;
        private bool loaded;

        /// <summary>
        /// The node chosen by the XPath passed to TryLoad; every query below is relative to it, and
        /// null means there is nothing to read.
        /// </summary>
        XmlNode rootNode;

        public XmlConfigReader(string path)
        {
            basePath = System.Windows.Forms.Application.StartupPath;
            // Any non-empty path replaces the startup folder as given, with no check that it
            // exists.
            if (path != "")
            {
                basePath = path;
            }
        }

        public bool TryLoad(string xpath, string source)
        {
            loaded = false;
            try
            {
                // Cleared before loading so that a failed load leaves no node from an earlier
                // call.
                rootNode = null;

                XmlDocument document = new XmlDocument();
                // With no resolver, external entities and DTD references in the document are not
                // fetched.
                document.XmlResolver = null;
                // Load accepts a file path or a URL; any load or parse error lands in the empty
                // catch and gives false.
                document.Load(source);
                // SelectSingleNode returns null when nothing matches, yet loaded is still set to
                // true, so a true result does not guarantee that rootNode is set.
                rootNode = document.SelectSingleNode(xpath);
                loaded = true;
            }
            catch { }
            return loaded;
        }

        public bool TryLoadConfig(string xpath)
        {
            loaded = TryLoad(xpath, ResourceStrings.StringTable.GetString(0));
            return loaded;
        }

        /// <summary>
        /// Parses both strings as System.Version, so each needs two to four numeric parts; for
        /// example, 1.10 against 1.9 is positive because the parts compare as numbers. A malformed
        /// string throws, and the callers' catch blocks turn that into an empty result.
        /// </summary>
        private int CompareVersions(string first, string second)
        {
            Version v = new Version(first);
            Version s = new Version(second);
            int result = v.CompareTo(s);
            return result;
        }

        /// <summary>
        /// Returns the inner text of a fixed child of rootNode, or an empty string when nothing is
        /// loaded or the child is missing, because the null dereference is caught.
        /// </summary>
        public string ReadNodeText()
        {
            if (rootNode == null)
            {
                return "";
            }

            try
            {
                return rootNode.SelectSingleNode(ResourceStrings.StringTable.GetString(82)).InnerText;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Joins the text of each matching entry whose version attribute is greater than version,
        /// each followed by a separator from the table. For example, with version 1.2 and entries
        /// 1.1, 1.3 and 2.0, the result holds the 1.3 and 2.0 texts in document order. One entry
        /// that lacks the attribute or cannot be parsed makes the whole call return an empty
        /// string.
        /// </summary>
        public string GetNewerEntries(string version = "")
        {

            try
            {
                if (rootNode == null)
                {
                    return "";
                }

                if (version == "")
                {
                    // An omitted version falls back to ReadNodeText; if that is empty, new
                    // Version("") throws and the result is an empty string.
                    version = ReadNodeText();
                }

                string entryVersion;

                XmlNodeList entries = rootNode.SelectNodes(ResourceStrings.StringTable.GetString(100));
                string result = "";
                for (int x = 0; x < entries.Count; x++)
                {
                    entryVersion = entries[x].Attributes[ResourceStrings.StringTable.GetString(126)].Value;
                    if (CompareVersions(entryVersion, version) > 0)
                    {
                        result = result + entries[x].InnerText + ResourceStrings.StringTable.GetString(132);
                    }
                }
                return result;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Handles each listed file in order: it downloads to a temporary name beside the target,
        /// optionally checks the file's SHA-1, moves any existing file to a backup name, and then
        /// moves the download into place. Files replaced before a later failure stay replaced.
        /// </summary>
        public bool DownloadUpdates()
        {
            try
            {
                if (rootNode == null)
                {
                    return false;
                }

                XmlNodeList files = rootNode.SelectNodes(ResourceStrings.StringTable.GetString(140));
                for (int h = 0; h < files.Count; h++)
                {
                    string url = files[h].InnerText;
                    // A node without the hash attribute is installed with no hash check.
                    string expectedHash = null;
                    if (files[h].Attributes[ResourceStrings.StringTable.GetString(152)] != null)
                    {
                        expectedHash = files[h].Attributes[ResourceStrings.StringTable.GetString(152)].Value;
                    }
                    // The target name is the last segment of the URL, so two URLs with the same
                    // file name write to the same target.
                    string fileName = Path.GetFileName(url);

                    string targetPath = basePath + ResourceStrings.StringTable.GetString(164) + fileName;
                    string downloadPath = targetPath + ResourceStrings.StringTable.GetString(170);
                    string backupPath = targetPath + ResourceStrings.StringTable.GetString(182);

                    // Leftover download and backup files are removed first, because File.Move
                    // fails when its destination exists.
                    if (File.Exists(downloadPath))
                    {
                        File.Delete(downloadPath);
                    }
                    if (File.Exists(backupPath))
                    {
                        File.Delete(backupPath);
                    }

                    WebClient client = new WebClient();
                    client.DownloadFile(url, downloadPath);

                    if (expectedHash != null)
                    {
                        SHA1Managed sha = new SHA1Managed();
                        byte[] data = File.ReadAllBytes(downloadPath);
                        // BitConverter writes each byte as a two-digit hex pair with separators;
                        // Replace strips a table string from it before the case-insensitive
                        // comparison.
                        string actualHash = BitConverter.ToString(sha.ComputeHash(data)).Replace(ResourceStrings.StringTable.GetString(194), "");
                        if (!string.Equals(actualHash, expectedHash, StringComparison.OrdinalIgnoreCase))
                        {
                            // On a mismatch, the download stays at downloadPath, the existing
                            // target is untouched, and later files are not processed.
                            return false;
                        }
                    }

                    // The current file is moved aside before the new one takes its name, and the
                    // backup is kept after success.
                    if (File.Exists(targetPath))
                    {
                        File.Move(targetPath, backupPath);
                    }
                    File.Move(downloadPath, targetPath);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed download or move, is written to the Windows
                // event log as an error and reported as false.
                EventLog.WriteEntry(ResourceStrings.StringTable.GetString(200), ResourceStrings.StringTable.GetString(234) + ex.Message, EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// Evaluates xpath relative to rootNode and returns the first match's inner text, or an
        /// empty string when nothing is loaded, nothing matches or the expression is invalid.
        /// </summary>
        public string GetNodeText(string xpath)
        {
            try
            {
                if (rootNode == null)
                {
                    return "";
                }

                if (rootNode.SelectSingleNode(xpath) != null)
                {
                    return rootNode.SelectSingleNode(xpath).InnerText;
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Works like GetNodeText but returns the named attribute's text; a missing node or
        /// attribute gives an empty string.
        /// </summary>
        public string GetAttributeText(string xpath, string attributeName)
        {
            try
            {
                if (rootNode == null)
                {
                    return "";
                }

                if (rootNode.SelectSingleNode(xpath) != null)
                {
                    if (rootNode.SelectSingleNode(xpath).Attributes[attributeName] != null)
                    {
                        return rootNode.SelectSingleNode(xpath).Attributes[attributeName].InnerText;
                    }
                }
            }
            catch { }
            return "";
        }
    }
}
