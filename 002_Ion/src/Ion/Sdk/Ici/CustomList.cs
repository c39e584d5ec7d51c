using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Google.FlatBuffers;

using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici {
    public static partial class Channel {
        /// <summary>
        /// Provides file read and write access to a custom list.
        /// </summary>
        public static partial class CustomList {
            #region Public Methods

            /// <summary>
            /// Asynchronously reads a custom list from the specified file name and path.
            /// </summary>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            public static Task<Ion.Sdk.Idi.CustomList> ReadAsync(string fileNamePath) {
                return Task.Factory.StartNew(() => {
                    var buffer = System.IO.File.ReadAllBytes(fileNamePath);
                    return new Ion.Sdk.Idi.CustomList().From(CustomList.ParseCustomList(buffer));
                });
            }

            /// <summary>
            /// Asynchronously reads a custom list from the specified file name and path in JSON format.
            /// </summary>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            public static Task<Ion.Sdk.Idi.CustomList> ReadJsonAsync(string fileNamePath) {
                if (!System.IO.File.Exists(fileNamePath)) { throw new System.IO.FileNotFoundException($"File not found at path ${fileNamePath}", fileNamePath); }
                return Task.Run(() => {
                    var json = System.Text.Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(fileNamePath));
                    return new Ion.Sdk.Idi.CustomList().From(Newtonsoft.Json.JsonConvert.DeserializeObject<IciCustomList>(json));
                });
            }

            /// <summary>
            /// Asynchronously writes a custom list to the specified file name and path.
            /// </summary>
            /// <param name="customList">The custom list.</param>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            public static async Task WriteAsync(Ion.Sdk.Idi.CustomList customList, string fileNamePath) {
                using (var fileStream = new System.IO.FileStream(fileNamePath, FileMode.Create)) {
                    await WriteToStreamAsync(await customList.ToObjectAsync(), fileStream);
                }
            }
            #endregion

            #region Internal Methods

            internal static IciCustomList ParseCustomList(byte[] buffer) {
                var flatBuffer = mucore.DataFromFile.GetRootAsDataFromFile(new ByteBuffer(buffer));
                var customList = new IciCustomList();
                for (var i = 0; i < flatBuffer.ParametersLength; i++) {
                    var parameter = flatBuffer.Parameters(i);
                    if (parameter == null) { continue; }
                    var p = parameter.Value;
                    var values = new List<String>();
                    for (var j = 0; j < p.ValuesLength; j++) {
                        values.Add(p.Values(j)?.Value);
                    }
                    customList.Add(new IciCustomListParameter() { ParameterId = p.Id, Values = values.Where(v => v != null).Select(v => { return v; }).ToList() });
                }
                return customList;
            }
            #endregion
        }
    }
}
