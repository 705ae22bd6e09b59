using System.Text;
using Microsoft.AspNetCore.Http;
using System.Text.Encodings.Web;

namespace BraroLio.Portal.Model;

/// <summary>
/// Fluent wrapper around QueryString to allow building up a QueryString.
/// </summary>
public class QueryStringBuilder : IEnumerable<KeyValuePair<string, string>>
{
    private readonly IList<KeyValuePair<string, string>> _params;

    /// <summary>
    /// Constructor for an empty query string
    /// </summary>
    public QueryStringBuilder()
    {
        _params = new List<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// Constructor for a preset query string
    /// </summary>
    /// <param name="parameters">Pairs of key-values</param>
    public QueryStringBuilder(IEnumerable<KeyValuePair<string, string>> parameters)
    {
        // Copies the given pairs into a new list, so later changes to the source do not affect
        // this builder.
        _params = new List<KeyValuePair<string, string>>(parameters);
    }

    /// <summary>
    /// Enumerates the query string parameters.
    /// </summary>
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        return _params.GetEnumerator();
    }

    /// <summary>
    /// Enumerates the query string parameters.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _params.GetEnumerator();
    }

    /// <summary>
    /// Adds a list of values to the specified key.
    /// For example:
    ///   Add("a", ["1", "2", "3"]);
    ///   
    /// Would be generated as:
    ///   ?a=1&amp;a=2&amp;a=3
    /// </summary>  
    public void Add(string key, IEnumerable<string> values)
    {
        foreach (var v in values)
        {
            // Duplicate keys are kept, one pair per value, in the order added.
            _params.Add(new KeyValuePair<string, string>(key, v));
        }
    }

    /// <summary>
    /// Adds a value to the specified key.
    /// For example:
    ///   Add("a", "1");
    ///   
    /// Would be generated as:
    ///   ?a=1
    /// </summary>  
    public void Add(string key, string value)
    {
        _params.Add(new KeyValuePair<string, string>(key, value));
    }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        var first = true;

        for (int i = 0; i < _params.Count; i++)
        {
            var parameter = _params[i];

            // A question mark goes before the first pair and an ampersand before each one after
            // it. An empty builder gives an empty string.
            builder.Append(first ? "?" : "&");
            first = false;

            // Keys and values are encoded separately. For example, Add("q", "a b") gives ?q=a%20b.
            builder.Append(UrlEncoder.Default.Encode(parameter.Key));
            builder.Append("=");
            builder.Append(UrlEncoder.Default.Encode(parameter.Value));
        }

        return builder.ToString();
    }

    /// <summary>
    /// Coverts to QueryString parameter
    /// </summary>
    public QueryString ToQueryString()
    {
        // ToString yields either empty or text starting with a question mark, which is the form
        // QueryString accepts.
        return new QueryString(ToString());
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        return ToQueryString().GetHashCode();
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        // Equality compares the rendered string, so order matters: a=1 then b=2 is not equal to
        // b=2 then a=1.
        return obj is QueryStringBuilder other
            ? ToQueryString().Equals(other.ToQueryString())
            : ToQueryString().Equals(obj);
    }

    /// <summary>
    /// Removes only the first pair with this key, then appends the new pair at the end. Other pairs
    /// with the same key, added through Add, remain.
    /// </summary>
    public void TryAddQuery(string key, string value)
    {
        if (_params.Any(n => n.Key == key))
        {
            _params.Remove(_params.First(n => n.Key == key));
        }

        _params.Add(new KeyValuePair<string, string>(key, value));
    }
}
