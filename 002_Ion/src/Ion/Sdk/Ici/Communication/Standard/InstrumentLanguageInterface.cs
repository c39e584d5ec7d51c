using Ion.Sdk.Ddr;
using System.Linq;
using System.Threading;

namespace Ion.Sdk.Ici.Communication.Standard
{
	internal class InstrumentLanguageInterface
	{


		#region fields

		private static LanguageInfo _languageInfo = null;
		private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
		#endregion fields

		#region methods

		/// <summary>
		/// Retrieve the language info to download to the instrument
		/// </summary>
		/// <returns>LanguageInfo object</returns>
		internal static LanguageInfo GetLanguageInfo()
		{
			if (_languageInfo == null)
			{
				_semaphore.Wait();
				try
				{
					if (_languageInfo == null)
						_languageInfo = DataDisplayInfos.LanguageInfoList.SingleOrDefault(l => l.Id == 0);
				}
				finally
				{
					_semaphore.Release();
				}
			}
			return _languageInfo;
		}

		/// <summary>
		/// Sets the instrument download language to the the LanguageInfo instance provided
		/// </summary>
		/// <param name="langInfo"></param>
		internal static void SetInstrumentDownloadLanguage(LanguageInfo langInfo)
		{
			_semaphore.Wait();
			try
			{
				_languageInfo = langInfo;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Sets the instrument download language to the language info id provided
		/// </summary>
		/// <param name="langInfoId"></param>
		internal static void SetInstrumentDownloadLanguage(int langInfoId)
		{
			_semaphore.Wait();
			try
			{
				var langInfo = DataDisplayInfos.LanguageInfoList.SingleOrDefault(l => l.Id == langInfoId);
				if (langInfo != null)
					_languageInfo = langInfo;
			}
			finally
			{
				_semaphore.Release();
			}
		}
		#endregion methods
	}
}
