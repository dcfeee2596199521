namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// What a tree editor gives back for its checked nodes.
    /// </summary>
    public enum HowReturnDataEnum
    {
        /// <summary>
        /// The ids of the checked nodes.
        /// </summary>
        Uid,

        /// <summary>
        /// The guids of the checked persons of the platform's persons tree.
        /// </summary>
        IntellectPersonsTree
    }
}
