/*
 * Base entity that gives each item a local and an English name plus app-wide settings kept in
 * static state. Name picks EnglishName or LocalName from the static RightToLeft flag, and
 * NameDisplay falls back to Name. Setting LocalizationKey fills both names from the resource class
 * by reading one property under the Arabic and then the English culture. The current user comes
 * from the session manager when one is set, otherwise from a static field shared by all entities.
 */
using Data.CommonMethods;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Serialization;

namespace Data;

public class AppBaseEntity : EntityBase
{
    /// <summary>
    /// استخدام للغة على مستوى التطبيق
    /// </summary>
    private static bool _rightToLeft;
    /// <summary>
    /// المستخدم المهيمن
    /// </summary>
    private static UserVO _userCurrentStatic;
    private string _englishName;
    private string _name;
    private string _nameDisplay;

    public AppBaseEntity()
    {
    }

    /// <summary>
    /// Created on the first read of Instance, then reused.
    /// </summary>
    private static readonly Lazy<AppBaseEntity> _instance = new(() => new AppBaseEntity());

    public static AppBaseEntity Instance => _instance.Value;



    public virtual DateTime CreatedDate
    {

        get
        {
            // A year before 1900, such as DateTime.MinValue, is replaced by the current time, and
            // that time is stored.
            if (_createdDate.Year < 1900)
                _createdDate = DateTime.Now;
            return _createdDate;
        }

        set => _createdDate = value;
    }

    private DateTime _createdDate = DateTime.Now;

    public static bool RightToLeft
    {
        get { return _rightToLeft; }
        set { _rightToLeft = value; }
    }
    [JsonIgnore]
    public virtual UserVO UserCurrentStatic
    {
        get
        {
            // The setter writes a static field, but the getter returns it only while the session
            // has no user.
            return UserSessionManager.CurrentUser != null
                  ? UserSessionManager.CurrentUser
                  : _userCurrentStatic;
        }
        set
        {
            _userCurrentStatic = value;
        }
    }
    public static bool IsAutoTranslater { get; set; }
    public static bool IsAutoPost { get; set; }
    public static int Fraction { get; set; }
    public virtual string LocalName { get; set; }



    public virtual string EnglishName
    {

        get
        {
            // The fallback is stored, so once LocalName is non-empty, later changes to LocalName
            // no longer reach EnglishName.
            if (string.IsNullOrEmpty(_englishName))
                return _englishName = LocalName;

            return _englishName;
        }
        set => _englishName = value;
    }

    public virtual string Name
    {
        get
        {

            // RightToLeft false gives EnglishName, which may itself be LocalName.
            return !_rightToLeft ? EnglishName : LocalName;
        }
        set => _name = value;
    }

    public virtual string NameDisplay
    {
        get
        {
            if (string.IsNullOrEmpty(_nameDisplay))
                return Name;
            return _nameDisplay;
        }
        set => _nameDisplay = value;
    }

    public virtual string LocalizationKey
    {
        set
        {
            BindResourceNames(value);
        }
    }
    /// <summary>
    /// دالة استخدام للارتباط مع الملف بناء على مفتاحه
    /// </summary>
    public virtual void BindResourceNames(string resourceKey)


    {
        // A null or empty key leaves both names as they are.
        if (string.IsNullOrEmpty(resourceKey))
            return;
        try
        {
            // The culture is static and shared, so it is saved to be put back afterwards.
            var currentResources = Data.Localization.Resources.Culture;
            //الحصول على اسماء الحقول باللغة العربية
            Data.Localization.Resources.Culture = new CultureInfo("ar");
            PropertyInfo laabelLocal = typeof(Data.Localization.Resources).GetProperty(resourceKey, BindingFlags.Public | BindingFlags.Static);
            if (laabelLocal != null)
                LocalName = laabelLocal.GetValue(null, null)?.ToString();

            //الحصول على اسماء الحقول باللغة الإنجليزية
            Data.Localization.Resources.Culture = new CultureInfo("en");
            // The same property is read again, now resolved under English.
            if (laabelLocal != null)
                EnglishName = laabelLocal.GetValue(null, null)?.ToString();

            Data.Localization.Resources.Culture = currentResources;

        }
        catch (Exception)
        { }



    }
}
