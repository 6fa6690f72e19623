using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Data.Localization;
using Data.VO;
using WebControls.Services;

namespace WebCommon.Services.Page;

/// <summary>
/// Represents a collection of page labels used in the application.
/// </summary>
public class PageLabelCollection
{
    public int Count => _resourceKeys.Count;

    /// <summary>
    /// Translation model used to overwrite dBDefinedResource
    /// </summary>
    public IList<TranslationVO>? TranslationList { get; set; }

    private Dictionary<string, string> _resourceKeys = new Dictionary<string, string>();

    /// <summary>
    /// Indexer to get or set Resource Key
    /// </summary>
    /// <param name="key">Identifier of the control. Example: "LnkMMMenu_Text". It must contain the name property of the component</param>
    public string this[string key]
    {
        get
        {
            // Entries in the translation list take precedence over both cached values and resource
            // strings.
            if (TranslationList != null && TranslationList.Count > 0)
            {
                var translation = TranslationList.FirstOrDefault(x => x.ControlID == key);
                if (translation != null)
                {
                    return translation.Name ?? "";
                }
            }

            if (_resourceKeys.TryGetValue(key, out var value))
            {
                return value;
            }

            // The grid column marker is stripped before lookup, so grid column keys and plain keys
            // share one resource entry.
            var resource = Resources.ResourceManager.GetString(key.Replace(WebHelper.TranslationGridColumn, ""), CultureInfo.CurrentUICulture);

            // The lookup result is cached even when null, so later reads of a missing key return
            // null rather than the placeholder.
            if (!_resourceKeys.ContainsKey(key))
            {
                _resourceKeys[key] = resource!;
            }

            // The placeholder marks a key with no resource on this first read only.
            return resource ?? "*.*.*";
        }
        set { _resourceKeys[key] = value; }
    }

    /// <summary>
    /// Adds a new key to the collection with its corresponding resource key.
    /// </summary>
    /// <param name="id">Key of the resource. Example: "LnkMMMenu_Text". It must contain the name property of the component.</param>
    /// <param name="resourceKey">The text stored for the key.</param>
    public void Add(string id, string resourceKey)
    {
        _resourceKeys[id] = resourceKey;
    }

    /// <summary>
    /// Returns the live dictionary, so changes made by the caller affect this collection.
    /// </summary>
    internal Dictionary<string, string> GetCollection()
    {
        return _resourceKeys;
    }
}
