/*
 * Holds an application's numeric id, code and alias, all set together through the constructor and
 * writable afterwards.
 */
namespace Fenbeto.EContent.Integration.Helper.Entities
{
    public class ApplicationEntity
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Alias { get; set; }

        public ApplicationEntity(int id, string code, string alias)
        {
            this.Id = id;
            this.Code = code;
            this.Alias = alias;
        }
    }
}
