using System;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici
{
	/// <summary>
	/// Provides extension methods which apply to the <see cref="InstrumentChannelTaskSource" /> type.
	/// </summary>
	public static class InstrumentChannelTaskSourceExtensions
	{
		/// <summary>
		/// Downloads the auto sequence group from the instrument.
		/// </summary>
		/// <param name="channel">Instrument communication object.</param>
		/// <returns>An awaitable task which returns <see cref="AutoSequenceGroup" /> as its result.</returns>
		/// <exception cref="IionException">
		/// When there is a communication error. The exception containing the error will be in
		/// <see cref="Exception.InnerException" />.
		/// </exception>
		public static async Task<AutoSequenceGroup> DownloadAutoSequenceGroupAsync(this InstrumentChannelTaskSource channel)
		{
			var autoSequenceGroupList = (await channel.GetAutoSequenceGroups()).ToList();

			if (autoSequenceGroupList.Count < 1)
				throw new InvalidOperationException("No auto sequence groups were found to download.");
			if (autoSequenceGroupList.Count > 1)
				throw new InvalidOperationException("Multiple auto sequence groups were found. Unable to determine the correct auto sequence group to download.");

			return await channel.DownloadAutoSequenceGroup(autoSequenceGroupList.First());
		}

		/// <summary>
		/// Downloads the workspace from the instrument.
		/// </summary>
		/// <param name="channel">Instrument communication object.</param>
		/// <returns>An awaitable task which returns <see cref="Workspace" /> as its result.</returns>
		/// <exception cref="IionException">
		/// When there is a communication error. The exception containing the error will be in
		/// <see cref="Exception.InnerException" />.
		/// </exception>
		public static async Task<Workspace> DownloadWorkspaceAsync(this InstrumentChannelTaskSource channel)
		{
			var workspaceList = (await channel.GetWorkspaces()).ToList();

			if (workspaceList.Count < 1)
				throw new InvalidOperationException("No workspaces were found to download.");
			if (workspaceList.Count > 1)
				throw new InvalidOperationException("Multiple workspaces were found. Unable to determine the correct workspace to download.");

			return await channel.DownloadWorkspace(workspaceList.First());
		}
	}
}
