/*
 * Wraps a predefined parameter value info as a Value: its internal value is the info's name, its
 * text comes from the info in a requested or default language, and its key string uses the first
 * language the info repository lists. Sync and async members mirror each other, and the factory
 * methods construct the value and then run its initialization before returning it.
 */
using Ion.Sdk.Ddr;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
  internal class PredefinedValue : Value
  {
    #region properties

    [Obsolete]
    private IInfoRepository DataDisplayInfos
    { get { return InfoRepository.Default; } }

    private IInfoRepositoryAsync DataDisplayInfosAsync
    { get { return InfoRepositoryAsync.Default; } }

    public IParameterValueInfo Info
    { get; }

    /// <summary>
    /// Returns false when no info is attached, as happens with the parameterless and string
    /// constructors.
    /// </summary>
    public bool IsDefaultValue
    { get { IParameterValueInfo info = Info; if (info == null) return false; return info.IsDefaultValue; } }

    #endregion

    #region constructors and initializers

    protected internal PredefinedValue()
    { }

    protected PredefinedValue(String internalValue) : base(internalValue)
    {
    }

    protected PredefinedValue(IParameterValueInfo info) : base(info.Name)
    {
      if (info == null)
        throw new ArgumentNullException();

      this.Info = info;
    }

    #endregion

    public override String GetText(LanguageInfo languageInfo = null)
    {
      // A null language falls back to the configured default language.
      if (languageInfo == null)
        return Info.GetText(Configuration.DefaultLanguage);

      return Info.GetText(languageInfo);
    }

    public async override Task<String> GetTextAsync(LanguageInfo languageInfo = null)
    {
      if (languageInfo == null)
        return await Info.GetTextAsync(await Configuration.GetDefaultLanguageAsync());

      return await Info.GetTextAsync(languageInfo);
    }

    internal override String GetKey()
    {
      // Uses the first entry of the repository's language list; an empty list makes FirstOrDefault
      // pass null to the info.
      return Info.GetKeystring(DataDisplayInfos.LanguageInfoList.FirstOrDefault());
    }

    protected async override Task<string> GetKeyAsync()
    {
      return await Info.GetKeystringAsync((await DataDisplayInfosAsync.GetAllLanguageInfos()).FirstOrDefault());
    }

    public static PredefinedValue Create(IParameterValueInfo info)
    {
      // Initialize is called only after the constructor has assigned Info.
      PredefinedValue value = new PredefinedValue(info);
      value.Initialize();
      return value;
    }

    public async static Task<PredefinedValue> CreateAsync(IParameterValueInfo info)
    {
      PredefinedValue value = new PredefinedValue(info);
      await value.InitializeAsync();
      return value;
    }
  }
}
