/*
 * Stores and reads file records through the injected data access, which always receives file
 * content as a Base64 string. The three Save overloads all reach that form. A byte array is
 * encoded directly, a Stream is first read to its end and passed to the byte-array overload, and a
 * plain string is UTF-8 encoded before Base64. Get returns one record as a FileEntity, as the raw
 * DataTable or as just the FIL_RAWDATA text, chosen by the type argument.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;
using System.IO;
using System.Text;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class FileBiz : IFileBiz
    {
        private readonly IFileDataAccess _dataAccess;

        public FileBiz(IFileDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #region IFileBiz Members

        /// <summary>
        /// Convert.ToBase64String throws ArgumentNullException for a null array; that is not a
        /// FenbetoCustomException, so it passes through without the NotSpecified wrapping.
        /// </summary>
        public int Save(int? id, string name, string fileName, string alias, byte[] data, string userLogin)
        {
            var returnId = 0;
    
            try
            {
                returnId = _dataAccess.Save(id, name, fileName, alias, Convert.ToBase64String(data), userLogin);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            return returnId;
        }

        public int Save(int? id, string name, string fileName, string alias, Stream inputStream, string userLogin)
        {
            var returnId = 0;

            try
            {
                // Errors from the byte-array overload are already wrapped as NotSpecified and are
                // wrapped once more here, keeping the same message.
                returnId = Save(id, name, fileName, alias, ReadStream(inputStream), userLogin);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            return returnId;
        }

        /// <summary>
        /// Reads the stream to its end into an exactly sized array. It starts with 1024 bytes and
        /// doubles the buffer whenever it fills. When the buffer is full, one extra byte is probed:
        /// end of stream returns the full buffer as it is; otherwise that byte is stored just after
        /// the data. Example with 1500 bytes: reads fill 1024, the probe gets a byte, the buffer
        /// grows to 2048 with length 1025, and the last 475 bytes bring it to 1500. Read then
        /// returns 0 and a 1500-byte copy is returned. An empty stream gives a zero-length array.
        /// </summary>
        private byte[] ReadStream(Stream stream)
        {
            var ret = new byte[1024];
            var fileLength = 0;
            int readLength;
            while ((readLength = stream.Read(ret, fileLength, ret.Length - fileLength)) > 0)
            {
                fileLength += readLength;
                if (fileLength == ret.Length)
                {
                    int next = stream.ReadByte();
                    if (next == -1)
                    {
                        return ret;
                    }
                    var destinationArray = new byte[ret.Length*2];
                    Array.Copy(ret, destinationArray, ret.Length);
                    destinationArray[fileLength] = (byte) next;
                    ret = destinationArray;
                    fileLength += 1;
                }
            }
            var buf = new byte[fileLength];
            Array.Copy(ret, buf, fileLength);
            return buf;
        }

        public int Save(int? id, string name, string fileName, string alias, string rawData, string userLogin)
        {
            var returnId = 0;
            
            try
            {
                // The text goes through UTF-8 and then Base64, so it is stored in the same encoded
                // form as binary content; a null rawData makes GetBytes throw
                // ArgumentNullException, which is not wrapped.
                returnId = _dataAccess.Save(id, name, fileName, alias, Convert.ToBase64String(Encoding.UTF8.GetBytes(rawData)), userLogin);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            return returnId;
        }

        public TResult Get<TResult>(TResult result, int id)
        {
            object temp;

            try
            {
                var returnType = typeof (TResult).Name;
                switch (returnType)
                {
                    case "FileEntity":
                        temp = BindEntity(_dataAccess.Get(id));
                        break;
                    case "DataTable":
                        temp = _dataAccess.Get(id);
                        break;
                    // Reads FIL_RAWDATA from the first row exactly as returned, with no Base64
                    // decoding, and falls back to an empty string when the table is null or has no
                    // rows.
                    case "String":
                        var data = _dataAccess.Get(id);
                        if (data != null && data.Rows.Count > 0)
                        {
                            temp = data.Rows[0]["FIL_RAWDATA"].ToString();
                        }
                        else
                        {
                            temp = string.Empty;
                        }
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", string.Format("Return type '{0}' is not supported.", typeof (TResult).ToString()));
                }
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            result = (TResult)temp;

            return result;
        }

        public string GetUserImageProfile(int userId)
        {
            string data = null;

            try
            {
                data = _dataAccess.GetUserImageProfile(userId);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            return data;
        }

        #endregion

        /// <summary>
        /// Only the first row is bound; an empty table yields a default FileEntity rather than
        /// null.
        /// </summary>
        FileEntity BindEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
                return new FileEntity();

            return new FileEntity(ExtendsHelper.ToInt(data.Rows[0]["FIL_ID"].ToString()),
                                  data.Rows[0]["FIL_NAME"].ToString(),
                                  data.Rows[0]["FIL_FILENAME"].ToString(),
                                  data.Rows[0]["FIL_ALIAS"].ToString(),
                                  data.Rows[0]["FIL_RAWDATA"].ToString(),
                                  data.Rows[0]["USER_LOGIN"].ToString());
        }
    }
}
