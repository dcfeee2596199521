namespace Reporting.Security.Psim
{
    /// <summary>
    /// A membership provider on the platform's users, which also takes the platform's password hash.
    /// </summary>
    public interface IPsimMembershipProvider
    {
        bool ValidateUserByPasswordHash(string name, string passwordHash);
    }
}
