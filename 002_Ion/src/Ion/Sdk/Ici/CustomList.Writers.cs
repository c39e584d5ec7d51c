/*
 * Writes a custom list in two formats. One method builds a FlatBuffers buffer in which each
 * parameter holds its string values and writes it to a stream. The other converts the list
 * asynchronously and saves it as a JSON text file.
 */
using Google.FlatBuffers;
using Newtonsoft.Json;
using System;
using System.IO;
using Ion.Sdk.Ici.Data.CustomList;
using System.Linq;
using Ion.Sdk.Idi;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        public static partial class CustomList
        {
            internal static async Task WriteToStreamAsync(IciCustomList list, Stream stream)
            {
                // 1024 is only the starting capacity; the builder grows its buffer as needed.
                var builder = new FlatBufferBuilder(1024);

                // Strings and value vectors are created before the parameter that refers to them,
                // as FlatBuffers requires. This query is lazy and runs once, at the ToArray call
                // below.
                var offsets = list.Select(p => mucore.Parameter.CreateParameter(builder, p.ParameterId,
                    mucore.Parameter.CreateValuesVector(builder, p.Values.Select(v => mucore.ParameterValue.CreateParameterValue(builder, builder.CreateString(v))).ToArray())));

                var offset = mucore.DataFromFile.CreateDataFromFile(builder,
                    mucore.DataFromFile.CreateParametersVector(builder, offsets.ToArray())
                    );

                builder.Finish(offset.Value);
                // SizedByteArray returns just the finished bytes rather than the builder's whole
                // capacity.
                byte[] data = builder.SizedByteArray();
                await stream.WriteAsync(data, 0, data.Length);
            }

            ///<summary>
            ///Asynchronously saves <see cref="Idi.CustomList"/> to JSON-file at <paramref name="fileNamePath"/>.
            ///</summary>
            public static async Task WriteJsonAsync(Idi.CustomList customList, string fileNamePath)
            {
                IciCustomList iciCustomList = await customList.ToObjectAsync();

                // The blocking file write runs on the thread pool, so the caller's thread is not
                // tied up.
                await Task.Run(() => File.WriteAllText(fileNamePath, JsonConvert.SerializeObject(iciCustomList)));
            }

        }
    }
}
