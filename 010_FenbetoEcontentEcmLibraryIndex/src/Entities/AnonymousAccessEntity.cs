/*
 * Carries one anonymous access record as settable properties and derives from it a single string
 * meant for encryption.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class AnonymousAccessEntity
    {
        public AnonymousAccessEntity()
        { }


        public AnonymousAccessEntity(int id, string token, Guid key, int appId, string appCode, long indexId, long fileId,
            int fileOrder, DateTime? expiresDate, DateTime insertDate, int userId)
        {
            Id = id;
            Token = token;
            Key = key;
            AppId = appId;
            AppCode = appCode;
            IndexId = indexId;
            FileId = fileId;
            FileOrder = fileOrder;
            ExpiresDate = expiresDate;
            InsertDate = insertDate;
            UserId = userId;
        }


        public int Id { get; set; }

        public string Token { get; set; }

        public Guid Key { get; set; }

        public int AppId { get; set; }

        public string AppCode { get; set; }

        public long IndexId { get; set; }

        public long FileId { get; set; }

        public int FileOrder { get; set; }

        public DateTime? ExpiresDate { get; set; }

        public DateTime InsertDate { get; set; }

        public int UserId { get; set; }


        

        public string ConcatToEncrypt()
        {
            // Joins Key, AppId, IndexId, InsertDate and UserId as text with no separators; Token,
            // FileId, FileOrder and ExpiresDate are left out. Key uses the default Guid format and
            // InsertDate the current culture's date format, so a matching string must be built
            // under the same culture.
            return Key + AppId.ToString() + IndexId + InsertDate + UserId;
        }

    }
}
