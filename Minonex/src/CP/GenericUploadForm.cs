/*
 * Base form for file uploads: its row collection copies every InputFileRow it receives into a
 * separate list, which the "add" command handler walks. Each posted file is checked against the
 * row's allowed extensions, named, read into memory and handed to the virtual SaveFile, whose
 * default just reports success. Names of failed files are gathered into StatusMessage. Setting
 * ProcessUpload to false skips all of this.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;

namespace Minonex.CP
{
    public class GenericUploadForm : FormTable
    {
        protected FormTableRowCollection uploadrows;
        public string StatusMessage;
        public bool ProcessUpload = true;

        /// <summary>
        /// Rows is replaced by the splitting collection, so rows a subclass adds land in uploadrows
        /// as well.
        /// </summary>
        public GenericUploadForm()
        {
            uploadrows = new FormTableRowCollection();
            Rows = new FormTableAllRowCollection(uploadrows);
            StatusMessage = "";
            Command += new CommandEventHandler(OnCommandProcessUploads);
        }

        /// <summary>
        /// Only the "add" command is handled; others leave StatusMessage unchanged.
        /// </summary>
        protected void OnCommandProcessUploads(object sender, CommandEventArgs e)
        {
            if (!ProcessUpload)
            {
                return;
            }

            switch (e.CommandName)
            {
                case "add":
                    string filesString = "File(s)";
                    for (int i = 0; i < uploadrows.Count; i++)
                    {
                        InputFileRow currentRow = (InputFileRow)uploadrows[i];
                        HttpPostedFile currentFile = (HttpPostedFile)currentRow.DataItem;
                        bool wasError = false;

                        // A row without a chosen file is neither saved nor reported as a failure.
                        if (currentFile != null && !currentFile.FileName.Equals(""))
                        {
                            string fileextension = "";

                            // With no extension list any file is accepted.
                            if (currentRow.Extensions != null)
                            {
                                if (currentFile.FileName.LastIndexOf(".") == -1)
                                {
                                    wasError = true;
                                }
                                else
                                {
                                    // The comparison includes the dot and ignores case, so
                                    // "photo.JPG" matches a list entry ".jpg" but not "jpg".
                                    fileextension = currentFile.FileName.Substring(currentFile.FileName.LastIndexOf("."));
                                    int k = 0;
                                    for (k = 0; k < currentRow.Extensions.Length; k++)
                                    {
                                        if (fileextension.ToLower().Equals(currentRow.Extensions[k].ToLower()))
                                        {
                                            break;
                                        }
                                    }
                                    // The loop breaks on a match, so k reaching the length means
                                    // no entry matched.
                                    if (k >= currentRow.Extensions.Length)
                                    {
                                        wasError = true;
                                    }
                                }
                            }

                            if (!wasError)
                            {
                                // Without a fixed target name, the client's name is cut after its
                                // last '/' or '\'; "C:\docs\a.txt" becomes "a.txt".
                                if (currentRow.FileName.Equals(""))
                                {
                                    char[] allowableDelimiters = { '/', '\\' };
                                    string actualFileName = currentFile.FileName;
                                    for (int z = 0; z < allowableDelimiters.Length; z++)
                                    {
                                        if (actualFileName.LastIndexOf(allowableDelimiters[z]) != -1)
                                        {
                                            actualFileName = actualFileName.Substring(actualFileName.LastIndexOf(allowableDelimiters[z]) + 1);
                                        }
                                    }
                                    wasError = !UploadFile(currentFile, actualFileName);
                                }
                                else
                                {
                                    wasError = !UploadFile(currentFile, currentRow.FileName);
                                }
                            }

                        }

                        // Each failure adds " name,"; the trailing comma is cut afterwards, giving
                        // e.g. "File(s) a.txt, b.txt could not be uploaded".
                        if (wasError && currentFile != null)
                        {
                            filesString += (" " + currentFile.FileName + ",");
                        }
                        else if (wasError && !currentRow.FileName.Equals(""))
                        {
                            filesString += (" " + currentRow.FileName + ",");
                        }
                    }

                    if (filesString.EndsWith(","))
                        filesString = filesString.Substring(0, filesString.Length - 1);
                    // Nothing appended means every chosen file was saved.
                    if (filesString.Equals("File(s)"))
                        filesString += " uploaded successfully";
                    else
                        filesString += " could not be uploaded";

                    StatusMessage = filesString;
                    break;
            }
        }

        /// <summary>
        /// Reads ContentLength bytes from the posted stream and returns SaveFile's result; any
        /// exception counts as a failure.
        /// </summary>
        protected bool UploadFile(HttpPostedFile file, string filename)
        {
            try
            {
                byte[] data = new byte[file.ContentLength];
                file.InputStream.Read(data, 0, file.ContentLength);

                return SaveFile(filename, data);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Subclasses override this to store the bytes under the given name and return whether that
        /// worked.
        /// </summary>
        protected virtual bool SaveFile(string filename, byte[] data)
        {
            return true;
        }

        private class FormTableAllRowCollection : FormTableRowCollection
        {
            private FormTableRowCollection uploadrows;

            public FormTableAllRowCollection(FormTableRowCollection uploadrows)
            {
                this.uploadrows = uploadrows;
            }

            /// <summary>
            /// Every row goes to the full collection; file rows are also added to the upload list.
            /// </summary>
            public override void Add(FormTableRow row)
            {
                if (row is InputFileRow)
                {
                    uploadrows.Add(row);
                }
                base.Add(row);
            }
        }
    }
}
