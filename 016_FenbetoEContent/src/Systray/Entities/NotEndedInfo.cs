using System;
using System.Collections.Generic;

namespace Fenbeto.EContent.Systray.Entities
{
    /// <summary>
    /// Entidade com informações das não finalizadas
    /// </summary>
    public class NotEndedInfoEntity
    {
        /// <summary>
        /// Identificação do documento/lote
        /// </summary>
        public string Identification { get; set; }
        /// <summary>
        /// Data de criação
        /// </summary>
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Tipo
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Servidor
        /// </summary>
        public string Server { get; set; }
        /// <summary>
        /// Id aplicação(gerenciador)
        /// </summary>
        public int AppId { get; set; }
        /// <summary>
        /// Código aplicação
        /// </summary>
        public string AppCode { get; set; }
        /// <summary>
        /// Nome aplicação
        /// </summary>
        public string AppAlias { get; set; }
        /// <summary>
        /// Id do usuário
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// Nome do usuário
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Limite documento
        /// </summary>
        public int DocumentLimits { get; set; }
        /// <summary>
        /// Limite arquivo de tipo
        /// </summary>
        public string FileKindLimit { get; set; }
        /// <summary>
        /// Limite qtd arquivos
        /// </summary>
        public int FilesLimit { get; set; }

        /// <summary>
        /// Construtor padrão
        /// </summary>
        public NotEndedInfoEntity()
        {

        }
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="identification"></param>
        /// <param name="creationDate"></param>
        /// <param name="type"></param>
        /// <param name="server"></param>
        /// <param name="appId"></param>
        /// <param name="appCode"></param>
        /// <param name="appAlias"></param>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="documentLimits"></param>
        /// <param name="fileKindLimit"></param>
        /// <param name="filesLimit"></param>
        public NotEndedInfoEntity(string identification, DateTime creationDate, string type, string server
                                  , int appId, string appCode, string appAlias, int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit)
        {
            this.Identification = identification;
            this.CreationDate = creationDate;
            this.Type = type;
            this.Server = server;
            this.AppId = appId;
            this.AppCode = appCode;
            this.AppAlias = appAlias;
            this.UserId = userId;
            this.UserName = userName;
            this.DocumentLimits = documentLimits;
            this.FileKindLimit = fileKindLimit;
            this.FilesLimit = filesLimit;
        }
    }

    /// <summary>
    /// Classe para manipular as informações das não finalizadas
    /// </summary>
    public class NotEndedInfoCollection : List<NotEndedInfoEntity>
    {
        /// <summary>
        /// Adicionar por atalho
        /// </summary>
        /// <param name="xmlPath"></param>
        new public void Add(string xmlPath)
        {
            // A missing file adds nothing and raises no error.
            if (!System.IO.File.Exists(xmlPath))
                return;

            // The expected layout is the one GetXmlRestore writes. Any missing element or
            // attribute throws NullReferenceException here instead of skipping the file.
            System.Xml.Linq.XDocument _tempDoc = System.Xml.Linq.XDocument.Load(xmlPath);
            System.Xml.Linq.XElement _info = _tempDoc.Element("econtent").Element("info");
            System.Xml.Linq.XElement _app = _info.Element("application");
            System.Xml.Linq.XElement _user = _info.Element("user");
            System.Xml.Linq.XElement _limits = _info.Element("limits");
            System.Xml.Linq.XElement _filesLimits = _limits.Element("files");

            string identification = _info.Attribute("identification").Value;
            // pt-BR reads day first, so 05/03 is day 5, month 3, matching the "dd/MM/yyyy" text
            // GetXmlRestore writes.
            DateTime creationDate = Convert.ToDateTime(_info.Attribute("creationDate").Value, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
            string type = _info.Attribute("type").Value;
            string server = _info.Element("server").Value;
            // Int32.Parse throws FormatException on non-numeric text, and so does the document and
            // files limit parsing.
            int appId = Int32.Parse(_app.Attribute("id").Value);
            string appCode = _app.Attribute("code").Value;
            // The alias, user name and files limit come from element text, not attributes.
            string appAlias = _app.Value;
            int userId = Int32.Parse(_user.Attribute("id").Value);
            string userName = _user.Value;
            int documentLimits = Int32.Parse(_limits.Element("document").Value);
            string fileKindLimit = _filesLimits.Attribute("kind").Value;
            int filesLimit = Int32.Parse(_filesLimits.Value);

            // add new entity information
            this.Add(identification, creationDate, type, server, appId, appCode, appAlias, userId, userName, documentLimits, fileKindLimit, filesLimit);
        }

        /// <summary>
        /// The XML overload reads the values and funnels into this one.
        /// </summary>
        public void Add(string identification, DateTime creationDate, string type, string server
                          , int appId, string appCode, string appAlias, int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit)
        {
            base.Add(new NotEndedInfoEntity(identification, creationDate, type, server, appId, appCode, appAlias, userId, userName, documentLimits, fileKindLimit, filesLimit));
        }
    }
}
