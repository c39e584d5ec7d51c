using Google.FlatBuffers;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Idi;
using mucore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici
{
	/// <summary>
	/// ICI Channel Structure.
	/// </summary>
	public static partial class Channel
	{
		/// <summary>
		/// PvModule channel data access.
		/// </summary>
		public static partial class PvModule
		{
			#region Internal Static Methods

			/// <summary>
			/// PvModule byte array read into list of PvModules.
			/// </summary>
			/// <param name="data">PvModule byte[].</param>
			/// <returns>List of PvModules.</returns>
			internal static List<IciPvModule> Read(byte[] data)
			{
				// Parse the flat buffer bytes into key value pair array
				var kvaParameters	= KeyValuesArray.GetRootAsKeyValuesArray(new Google.FlatBuffers.ByteBuffer(data));

				// Create the data for the module
				var modules			= new List<IciPvModule>();

				// loop over all the parameters
				for (var param = 0; param < kvaParameters.ParametersLength; param++)
				{
					// Get the parameter in the array
					var kvaParam = kvaParameters.Parameters(param).Value;

					// Create the data for the module
					var region = new IciRegion
					{
						RegionId		 = 10000u,
						ChildRegionId	 = 1u
					};

					// load the sub parameters into a list
					var subParameters		= new List<SubParameter>();

					// loop over all the sub parameters
					for (var subParam = 0; subParam < kvaParam.SubParametersLength; subParam++)
					{
						// add the sub parameter into the list
						subParameters.Add(kvaParam.SubParameters(subParam).Value);
					}

					// see if we have the pv module unique id on this module
					var class_id		= subParameters.Exists(sp => sp.Id == PvModuleUniqueId) ? subParameters.First(sp => sp.Id == PvModuleUniqueId).Value : string.Empty;

					// Create the pv module
					var pvModule		= new IciPvModule(kvaParam.Id, region, class_id);

					// Get all the parameter values defined in the sub-parameters
					pvModule.Values.AddRange(subParameters.Select(p => new IciBaseParameterWithGenericValue.GenericValue { Id = p.Id, Value = p.Value }));

					// add the last update when it doesnt exist in the sub parameters
					if (!pvModule.Values.Exists(v => v.Id == 522))
						pvModule.Values.Add(new IciBaseParameterWithGenericValue.GenericValue { Id = 522, Value = DateTime.UtcNow.ToString("O") });

					// add the pv module
					modules.Add(pvModule);
				}

				// return the modules
				return modules;
			}

			/// <summary>
			/// Asynchronously write a list of PvModule to stream.
			/// </summary>
			/// <param name="modules">List of PvModule.</param>
			/// <param name="stream">Write stream.</param>
			/// <returns>Awaitable task.</returns>
			internal static async Task WriteAsync(IEnumerable<IciPvModule> modules, Stream stream)
			{
				// Create a parameters builder for moving around the parameters buffer
				var builder = new FlatBufferBuilder(1024); // 1k buffer to start with, increases to 2x as needed

				// loop over the list of pv modules
				var parameters = modules.Select(module => KvaParameter.CreateKvaParameter(
					builder,
					module.ParameterId,
					KvaParameter.CreateSubParametersVector(builder,
						module.Values.Select(value => SubParameter.CreateSubParameter(builder, value.Id, builder.CreateString(value.Value))).ToArray())));

				// create the parameter array
				var param = KeyValuesArray.CreateKeyValuesArray(
					builder,
					KeyValuesArray.CreateParametersVector(
						builder,
						parameters.ToArray()));

				// Finish the operation
				builder.Finish(param.Value);

				// Convert the builder into byte frame
				var buffer = builder.SizedByteArray();

				// Write to the output stream
				await stream.WriteAsync(buffer, 0, buffer.Length);
			}

			#endregion

			#region Static Methods

			/// <summary>
			/// Read PvModule parameter data from byte file.
			/// </summary>
			/// <param name="fileNamePath">File path and name.</param>
			/// <returns>List of PvModules with parameter data.</returns>
			/// <exception cref="FileNotFoundException">File not found exception.</exception>
			public static async Task<List<Ion.Sdk.Idi.PvModule>> ReadAsync(string fileNamePath)
			{
				// validate the file name
				if (!File.Exists(fileNamePath))
					throw new FileNotFoundException("PvModule read failed - file name does not exists", fileNamePath);

				// read the data on the worker thread
				var pvModules = await Task.Run(() => Read(File.ReadAllBytes(fileNamePath)));

				// convert all the modules
				var converted = await Task.WhenAll(pvModules.Select(Ion.Sdk.Idi.PvModule.From));

				// return the modules
				return converted.ToList();
			}

			/// <summary>
			/// Write PvModule byte array to file path.
			/// </summary>
			/// <param name="modules">PvModule.</param>
			/// <param name="fileNamePath">File path and name.</param>
			/// <returns>Awaitable task.</returns>
			public static async Task WriteAsync(IEnumerable<Ion.Sdk.Idi.PvModule> modules, string fileNamePath)
			{
				// convert the modules on the worker thread
				var pvModules = new List<IciPvModule>();
				foreach (var module in modules)
					pvModules.Add(await Task.Run(() => module.ToObjectAsync()));

				// write the modules to the file
				using (var fileStream = File.Create(fileNamePath))
					await WriteAsync(pvModules, fileStream);
			}

			#endregion
		}
	}
}
