/*
 * A name/value setting with its row ID, created either empty or from a name and a value.
 */
namespace LorraTec.Database.Entities
{
    public class UserProperty
    {
        public UserProperty(){}
        public UserProperty(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
        public long PropertyID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
