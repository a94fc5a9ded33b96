/*
 * A user's preference value, optionally scoped by process, profile or pick list. Each scope id is
 * nullable, so any of them may be absent. The constructor takes value last.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class UserPreferenceEntity
    {
        public int UserId { get; set; }
        public string Value { get; set; }
        public int? ProcessId { get; set; }
        public int? ProfileId { get; set; }
        public int? PickListId { get; set; }

        public UserPreferenceEntity() { }
        public UserPreferenceEntity(int userId, int? processId, int? profileId, int? pickListId, string value)
        {
            UserId = userId;
            ProcessId = processId;
            ProfileId = profileId;
            PickListId = pickListId;
            Value = value;
        }
    }
}
