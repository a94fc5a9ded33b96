/*
 * Reorders, re-breaks and removes the acquired files kept in the shared AllFiles list, and sums
 * their sizes. A document's files are the entries whose DocumentId matches the identifier
 * case-insensitively, and their relative order in AllFiles is their page order. A non-empty
 * BreakByBarcode on a file marks the start of a break group, and CoverBatchId or CoverDocucmentId
 * names that group's cover. The move methods either swap two slots of AllFiles and shift the break
 * data so a break keeps its position, or leave the order alone and rewrite only the break data.
 * The delete methods drop entities from AllFiles and, in some cases, files or folders under
 * PathToSaveTemporarily.
 */
namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    #region Includes

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using DRARITEC.ImageMan.Codecs;

    using System.Data;
    using Entities;

    using System.Reflection;
    using System.Globalization;
    using System.Data.SqlClient;

    #endregion Includes

    /// <summary>
    /// Defines the CaptureActions class
    /// </summary>
    public partial class CaptureActions:IDisposable
    {
        #region | Public | Methods |

        #region Move
        /// <summary>
        /// The MoveUpFile
        /// </summary>
        /// <param name="identifier">The identifier<see cref="string"/></param>
        /// <param name="fileId">The fileId<see cref="Guid"/></param>
        public void MoveUpFile(string identifier, Guid fileId)
        {
            try
            {
                // The file is looked up by ID across all documents, and an unknown id does
                // nothing.
                AcquiredFileEntity fileToMove = AllFiles.Where(x => x.ID.Equals(fileId)).Select(x => x).FirstOrDefault();

                if (fileToMove != null)
                {
                    // bathFiles is a snapshot of this document's files in AllFiles order, so its
                    // positions are page positions inside the document, while index is a position
                    // in the whole list.
                    List<AcquiredFileEntity> bathFiles = AllFiles.Where(x => String.Equals(x.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList<AcquiredFileEntity>();
                    int index = AllFiles.FindIndex(x => ReferenceEquals(x, fileToMove));
                    int lastIndex = bathFiles.FindIndex(x => ReferenceEquals(x, fileToMove));



                    // For example, a file that is third in its document has lastIndex 2, which
                    // gives 1. The first page gives -1, and a file outside identifier gives -2, so
                    // in both cases nothing moves.
                    int filterNewIndex = lastIndex - 1;

                    if (filterNewIndex >= 0)
                    {
                        // newIndex is the AllFiles slot of the previous page of the same document,
                        // so entries of other documents lying between the two are left where they
                        // are.
                        int newIndex = AllFiles.FindIndex(x => ReferenceEquals(x, bathFiles[filterNewIndex]));

                        // The two slots are swapped, and bathFiles still holds the old order, so
                        // bathFiles[filterNewIndex] is the file being displaced downward.
                        AllFiles[newIndex] = fileToMove;
                        AllFiles[index] = bathFiles[filterNewIndex];

                        //Verifica se precisa reajustar se moveu para cima
                        if (string.IsNullOrEmpty(AllFiles[newIndex].BreakByBarcode) && !string.IsNullOrEmpty(AllFiles[index].BreakByBarcode))
                        {
                            // After the swap, newIndex holds the moved file and index holds the
                            // file it jumped over. If only the jumped-over file started a break,
                            // the moved file takes over that break and its cover ids, so the break
                            // still begins at the same page slot.
                            AllFiles[newIndex].BreakByBarcode = AllFiles[index].BreakByBarcode;
                            AllFiles[newIndex].CoverBatchId = AllFiles[index].CoverBatchId;
                            AllFiles[newIndex].CoverDocucmentId = AllFiles[index].CoverDocucmentId;

                            // The displaced file is cleared so that only one file carries the
                            // break.
                            AllFiles[index].BreakByBarcode = String.Empty;
                            AllFiles[index].CoverBatchId = null;
                            AllFiles[index].CoverDocucmentId = null;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Callers get a plain Exception whose message is the full text of the original,
                // including its stack trace, instead of the original exception type.
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// The MoveDownFile
        /// </summary>
        /// <param name="identifier">The identifier<see cref="string"/></param>
        /// <param name="fileId">The fileId<see cref="Guid"/></param>
        public void MoveDownFile(string identifier, Guid fileId)
        {
            try
            {
                AcquiredFileEntity fileToMove = AllFiles.Where(x => x.ID.Equals(fileId)).Select(x => x).FirstOrDefault();

                if (fileToMove != null)
                {
                    List<AcquiredFileEntity> bathFiles = AllFiles.Where(x => String.Equals(x.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList<AcquiredFileEntity>();
                    int index = AllFiles.FindIndex(x => ReferenceEquals(x, fileToMove));
                    int lastIndex = bathFiles.FindIndex(x => ReferenceEquals(x, fileToMove));

                    // If the file is the document's last page, this equals bathFiles.Count and
                    // nothing moves.
                    int filterNewIndex = lastIndex + 1;

                    if (filterNewIndex < bathFiles.Count)
                    {
                        // newIndex is the AllFiles slot of the next page of the same document, and
                        // the two slots are swapped as in MoveUpFile.
                        int newIndex = AllFiles.FindIndex(x => ReferenceEquals(x, bathFiles[filterNewIndex]));

                        AllFiles[newIndex] = fileToMove;
                        AllFiles[index] = bathFiles[filterNewIndex];

                        //Verifica se tem que passar os dados de quebra
                        if (!String.IsNullOrEmpty(AllFiles[newIndex].BreakByBarcode))
                        {
                            // After the swap, newIndex holds the moved file. If that file started
                            // a break, the break passes to the file now in its old slot unless
                            // that file already has one, and the moved file loses its break either
                            // way. For example, pages A (break X) and B become B (break X) and A.
                            if (String.IsNullOrEmpty(AllFiles[index].BreakByBarcode))
                            {
                                AllFiles[index].BreakByBarcode = AllFiles[newIndex].BreakByBarcode;
                                AllFiles[index].CoverBatchId = AllFiles[newIndex].CoverBatchId;
                                AllFiles[index].CoverDocucmentId = AllFiles[newIndex].CoverDocucmentId;
                            }

                            AllFiles[newIndex].BreakByBarcode = String.Empty;
                            AllFiles[newIndex].CoverBatchId = null;
                            AllFiles[newIndex].CoverDocucmentId = null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// The MoveUpBetweenkDocument
        /// </summary>
        /// <param name="identifier">The identifier<see cref="string"/></param>
        /// <param name="fileId">The fileId<see cref="Guid"/></param>
        /// <param name="breakBarcode">The breakBarcode<see cref="string"/></param>
        public void MoveUpBetweenkDocument(string identifier, Guid fileId, string breakBarcode)
        {
            // fileId is expected to be one of this document's files, because fileToMove is used
            // below without a null check. The list order is never changed here; only break data is
            // rewritten.
            List<AcquiredFileEntity> files = AllFiles.Where(x => String.Equals(x.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList<AcquiredFileEntity>();
            
            
            AcquiredFileEntity fileToMove = files.Where(x => x.ID.Equals(fileId)).Select(x => x).FirstOrDefault();
            // nextPos is the page directly after the moved file in the document.
            int nextPos = files.FindIndex(x => ReferenceEquals(x, fileToMove)) + 1;
            
            

            // If the next page has no break of its own, it inherits the moved file's current break
            // and covers, so the group this file leaves still starts at the same place.
            if (nextPos < files.Count && String.IsNullOrEmpty(files[nextPos].BreakByBarcode))
            {
                
                    files[nextPos].BreakByBarcode = fileToMove.BreakByBarcode;
                    files[nextPos].CoverBatchId = fileToMove.CoverBatchId;
                    files[nextPos].CoverDocucmentId = fileToMove.CoverDocucmentId;
                
              
            }
            // A non-empty breakBarcode gives the file that break, with both cover ids cleared
            // before the lookup. An empty breakBarcode strips all break data from the file.
            if (!String.IsNullOrEmpty(breakBarcode))
            {
                fileToMove.BreakByBarcode = breakBarcode;
                fileToMove.CoverBatchId = null;
                fileToMove.CoverDocucmentId = null;

                // The cover is the first of the document's files whose MainBarcode matches the
                // break and that has CoverDetails.
                AcquiredFileEntity cover = files
                    .Where(x => String.Equals(x.MainBarcode, breakBarcode, StringComparison.CurrentCultureIgnoreCase) && x.CoverDetails != null)
                    .Select(x => x)
                    .FirstOrDefault();

                // CoverDetails is read by reflection, so any object that exposes indexId and
                // coverType properties works. If either property is absent, both cover ids stay
                // null.
                if (cover != null && cover.CoverDetails.GetType().GetProperty("indexId") != null && cover.CoverDetails.GetType().GetProperty("coverType") != null)
                {
                    // indexId is converted through its string form using the current culture, and
                    // a value that does not parse as a long throws here.
                    long coverId = Convert.ToInt64(cover.CoverDetails.GetType().GetProperty("indexId").GetValue(cover.CoverDetails, null).ToString(), CultureInfo.CurrentCulture);
                    // A coverType of LOTCOVER, in any case, sets the batch cover and any other
                    // type sets the document cover, so at most one of the two ids ends up set.
                    if (string.Equals(cover.CoverDetails.GetType().GetProperty("coverType").GetValue(cover.CoverDetails, null).ToString(), "LOTCOVER", StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileToMove.CoverBatchId = coverId;
                    }
                    else
                    {
                        fileToMove.CoverDocucmentId = coverId;
                    }
                }
            }
            else
            {
                fileToMove.BreakByBarcode = String.Empty;
                fileToMove.CoverBatchId = null;
                fileToMove.CoverDocucmentId = null;
            }

        }

        /// <summary>
        /// The MoveDownBetweenkDocument
        /// </summary>
        /// <param name="identifier">The identifier<see cref="string"/></param>
        /// <param name="fileId">The fileId<see cref="Guid"/></param>
        /// <param name="breakBarcode">The breakBarcode<see cref="string"/></param>
        public void MoveDownBetweenkDocument(string identifier, Guid fileId, string breakBarcode)
        {
            List<AcquiredFileEntity> files = AllFiles.Where(x => String.Equals(x.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList<AcquiredFileEntity>();

            AcquiredFileEntity fileToMove = files.Where(x => x.ID.Equals(fileId)).Select(x => x).FirstOrDefault();

            // Unlike MoveUpBetweenkDocument, breakBarcode is assigned even when it is empty, and
            // fileToMove is used without a null check.
            fileToMove.BreakByBarcode = breakBarcode;
            fileToMove.CoverBatchId = null;
            fileToMove.CoverDocucmentId = null;

            // The cover lookup and the choice between batch and document cover follow the same
            // rules as in MoveUpBetweenkDocument.
            AcquiredFileEntity cover = files
                    .Where(x => String.Equals(x.MainBarcode, breakBarcode, StringComparison.CurrentCultureIgnoreCase) && x.CoverDetails != null)
                    .Select(x => x)
                    .FirstOrDefault();

            if (cover != null && cover.CoverDetails.GetType().GetProperty("indexId") != null && cover.CoverDetails.GetType().GetProperty("coverType") != null)
            {
                long coverId = Convert.ToInt64(cover.CoverDetails.GetType().GetProperty("indexId").GetValue(cover.CoverDetails, null).ToString(), CultureInfo.CurrentCulture);
                if (string.Equals(cover.CoverDetails.GetType().GetProperty("coverType").GetValue(cover.CoverDetails, null).ToString(), "LOTCOVER", StringComparison.CurrentCultureIgnoreCase))
                {
                    fileToMove.CoverBatchId = coverId;
                }
                else
                {
                    fileToMove.CoverDocucmentId = coverId;
                }
            }

            int nextPos = files.FindIndex(x => ReferenceEquals(x, fileToMove)) + 1;

            // If the next page carries the same break, it is cleared so the break begins only at
            // the moved file. For example, pages P1 and P2 (break X), with P1 moved down under X,
            // become P1 (break X) and a plain P2.
            if (nextPos < files.Count && String.Equals(breakBarcode, files[nextPos].BreakByBarcode, StringComparison.CurrentCultureIgnoreCase))
            {
                files[nextPos].BreakByBarcode = string.Empty;
                files[nextPos].CoverBatchId = null;
                files[nextPos].CoverDocucmentId = null;
            }
        }
        #endregion Move

        #region Delete
            /// <summary>
            /// The DeleteFilesFromDocument
            /// </summary>
            /// <param name="documentId">The documentId<see cref="string"/></param>
            public void DeleteFilesFromDocument(string documentId)
            {
                // A null or empty id returns early. Otherwise Path.Combine would yield
                // PathToSaveTemporarily itself, and that folder would then be deleted recursively.
                if (string.IsNullOrEmpty(documentId))
                {
                    return;
                }

                try
                {
                    // The entities are removed first, then the document's temporary folder is
                    // deleted with everything in it.
                    AllFiles.RemoveAll(x => String.Equals(x.DocumentId, documentId, StringComparison.CurrentCultureIgnoreCase));

                    string path = Path.Combine(PathToSaveTemporarily, documentId);

                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }

            /// <summary>
            /// Remove a file and the following files up to the next break
            /// </summary>
            /// <param name="fileId">fileId in question</param>
            public void DeleteFileList(string identifier, string barcode, Guid fileId)
            {
                try
                {
                    List<Guid> listIds = new List<Guid>();

                    bool found = false;

                    // DocumentId is matched here with ordinal, case-sensitive ==, unlike the other
                    // methods. The query is copied with ToList before the loop runs.
                    foreach (AcquiredFileEntity file in AllFiles.Where(x => x.DocumentId == identifier).Select(x => x).ToList())
                    {
                        if (found)
                        {

                            // The file at fileId is removed even if it has a break, and removal
                            // stops at the next file that starts a break. For example, with pages
                            // A, B, C (break) and D, deleting A removes A and B.
                            if (!string.IsNullOrEmpty(file.BreakByBarcode))
                            {
                                //break cause the last file has cover/break 
                                break;
                            }

                            // RemoveFile is called for each id in page order, and the ids are
                            // collected so that AllFiles is pruned in a single pass after the
                            // loop.
                            RemoveFile(file.ID);
                            listIds.Add(file.ID);
                        }
                        else
                        {
                            if (file.ID == fileId)
                            {
                                found = true;
                                RemoveFile(file.ID);
                                listIds.Add(fileId);
                            }
                        }
                    }

                    // If fileId is not among the document's files, listIds is empty and nothing is
                    // removed.
                    AllFiles.RemoveAll(x => listIds.Contains(x.ID));
                }

                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }

            /// <summary>
            /// The DeleteFiles
            /// </summary>
            /// <param name="fileIdList">The fileIdList<see cref="List{string}"/></param>
            public void DeleteFiles(List<string> fileIdList)
            {
                try
                {
                    // Ids are compared as Guid.ToString() text, which is lowercase with hyphens,
                    // so ids in other formats never match.
                    foreach (AcquiredFileEntity file in AllFiles.Where(x => fileIdList.Contains(x.ID.ToString())).Select(x => x).ToList())
                    {
                        // Errors while deleting the file on disk are swallowed, so the entity is
                        // still removed from AllFiles.
                        try
                        {
                            if (File.Exists(file.FullPath))
                            {
                                File.Delete(file.FullPath);
                            }
                        }
                        catch
                        { 
                        
                        }
                        
                        //Remove the entity from the list
                        AllFiles.Remove(file);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }

            /// <summary>
            /// The VerifyToCleanAfterEndBatch
            /// </summary>
            /// <param name="identifier">The identifier<see cref="string"/></param>
            public void VerifyToCleanAfterEndBatch(string identifier)
            {
                // A null or empty identifier returns early, which keeps the combined path from
                // being PathToSaveTemporarily itself.
                if (string.IsNullOrEmpty(identifier))
                {
                    return;
                }

                try
                {
                    // The folder is only considered once no files of this document remain in
                    // AllFiles.
                    if (AllFiles.Where(x => String.Equals(x.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToArray().Length == 0)
                    {
                        string path = Path.Combine(PathToSaveTemporarily, identifier);

                        //Limpa a pasta sem as COVER, que sao excluidas de outro modo
                        if (Directory.Exists(path) && Directory.GetFiles(path).Length <= 1)
                        {
                            // GetFiles counts only top-level files. A folder with at most one such
                            // file is deleted with its subfolders, and two or more files leave the
                            // folder in place.
                            Directory.Delete(path, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }

        #endregion Delete

        #region Total file size

            /// <summary>
            /// Get the total file size
            /// </summary>
            /// <param name="documentId">Document id</param>
            /// <returns>Return the total size</returns>
            public long GetTotalFileSize(string documentId)
            {
                // No matching files gives a sum of 0.
                return AllFiles.Where(x => x.DocumentId.Equals(documentId, StringComparison.CurrentCultureIgnoreCase)).Select(x => x.Size).Sum();
            }

            /// <summary>
            /// Get the total file size
            /// </summary>
            /// <param name="fileIdList">The files list</param>
            /// <returns>Return the total size</returns>
            public long GetTotalFileSize(List<string> fileIdList)
            {
                // Ids are compared as Guid.ToString() text, as in DeleteFiles, and an empty list
                // gives 0.
                return AllFiles.Where(x => fileIdList.Contains(x.ID.ToString())).Select(x => x.Size).Sum();
            }

        #endregion Total file size

        #endregion | Public | Methods |
    }
}
