// Opens a channel to the instrument at HOST PORT, reads its info, lists its workspaces,
// downloads the first one and prints what comes back.
using System;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ici;

internal static class Program
{
    private static async Task<int> Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[1], out int port))
        {
            Console.Error.WriteLine("usage: Example HOST PORT");
            return 2;
        }

        // Projects go over as XML: the native converter that the binary transfer needs is not part of this project.
        Channel.Settings.DataTransferMode = TransferMode.Xml;
        using (InstrumentChannelTaskSource channel = await Channel.Ethernet.OpenAsync(args[0], port))
        {
            var info = await channel.GetInstrumentInfo();
            foreach (var property in info.GetAllProperties())
            {
                Console.WriteLine($"{property.Key}: {property.Value}");
            }

            var workspaces = (await channel.GetWorkspaces()).ToList();
            Console.WriteLine($"workspaces: {string.Join(", ", workspaces.Select(w => w.Name))}");
            if (workspaces.Count > 0)
            {
                try
                {
                    var workspace = await channel.DownloadWorkspace(workspaces[0]);
                    Console.WriteLine($"downloaded '{workspace.Name}' with {workspace.StructureObjects.Count} structure objects");
                }
                catch (Exception e)
                {
                    Console.WriteLine($"download failed: {e.InnerException?.Message ?? e.Message}");
                }
            }
        }

        return 0;
    }
}
