// Stand-in for Novell.Directory.Ldap.NETStandard's search results, entries and attributes (not served):
// only the members that LdapLoginHelper calls, read from a System.DirectoryServices.Protocols response.
using Protocols = System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap;

public interface ILdapSearchResults
{
    Task<bool> HasMoreAsync();

    Task<LdapEntry> NextAsync();
}

public class LdapSearchResults : ILdapSearchResults
{
    private readonly Queue<LdapEntry> _entries;

    public LdapSearchResults(Protocols.SearchResponse response)
    {
        // The search already ran in SearchAsync, which throws a failing result code as
        // LdapException; Novell's library raises it from NextAsync instead.
        _entries = new Queue<LdapEntry>(response.Entries.Cast<Protocols.SearchResultEntry>().Select(e => new LdapEntry(e)));
    }

    public Task<bool> HasMoreAsync() => Task.FromResult(_entries.Count > 0);

    public Task<LdapEntry> NextAsync() => Task.FromResult(_entries.Dequeue());
}

public class LdapEntry
{
    private readonly Protocols.SearchResultEntry _entry;

    public LdapEntry(Protocols.SearchResultEntry entry)
    {
        _entry = entry;
    }

    public LdapAttribute? Get(string attrName) =>
        _entry.Attributes.Contains(attrName) ? new LdapAttribute(_entry.Attributes[attrName]) : null;
}

public class LdapAttribute
{
    public LdapAttribute(Protocols.DirectoryAttribute attribute)
    {
        StringValueArray = (string[])attribute.GetValues(typeof(string));
    }

    public string[] StringValueArray { get; }
}

public class LdapException : Exception
{
    public LdapException(string message, int resultCode) : base(message)
    {
        ResultCode = resultCode;
    }

    public int ResultCode { get; }
}
