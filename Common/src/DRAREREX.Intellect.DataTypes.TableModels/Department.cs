namespace DRAREREX.Intellect.DataTypes.TableModels
{
    /// <summary>
    /// A department of the platform (a row of OBJ_DEPARTMENT); Owner_id is its parent's id, empty or "0" for a root.
    /// </summary>
    public class Department
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Owner_id { get; set; }
    }
}
