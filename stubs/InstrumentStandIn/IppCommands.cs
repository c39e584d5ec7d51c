// Instrument stand-in: the IPP commands ("NAME" or "NAME PARAMS", parameters KEY=VALUE;KEY=VALUE), each answered
// from the instrument's state with the reply packages the host side reads (IppTools.SendCommand): lines up to
// SER:LAST, lines up to DONE, one TAG:VALUE, one a:b;c:d line, or ERROR <number>. The project and auto-test group
// "conversions" copy a folder between the store (proj, autotest) and the temp\xmlout / temp\xmlin folders the host
// reads and writes; a name already taken in the store gets a suffix _1, _2, ...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ion.Sdk.Ipp;
using static InstrumentStandIn.Replies;

namespace InstrumentStandIn;

internal sealed class IppCommands : IDisposable
{
    private readonly Instrument instrument;
    private readonly Dictionary<int, FileStream> files = new Dictionary<int, FileStream>();
    private int lastFileId;

    public IppCommands(Instrument instrument)
    {
        this.instrument = instrument;
    }

    public List<string> Handle(string request)
    {
        var space = request.IndexOf(' ');
        var name = space < 0 ? request : request.Substring(0, space);
        var text = space < 0 ? string.Empty : request.Substring(space + 1);
        var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var pair in text.Split(';').Select(s => s.Split('=', 2)).Where(kv => kv.Length == 2))
            p[pair[0]] = pair[1];
        string Get(string key) => p.TryGetValue(key, out var value) ? value : null;
        try
        {
            return Handle(name, text, Get);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return new List<string> { Err(ErrInvalid) };
        }
    }

    private List<string> Handle(string name, string text, Func<string, string> get)
    {
        var r = new List<string>();
        switch (name)
        {
            case "NO_ER_MSG":
                break;
            case "CR;IS_PRESENT":
                r.Add(Tag(Ser, LastSer));
                break;
            case "INSTR_INFO":
                r.AddRange(instrument.InfoLines().Select(line => Tag(Info, line)));
                r.Add(Tag(Ser, LastSer));
                break;
            case "ENTER":
                r.Add(text == "DU" ? Done : Err(ErrInvalid));
                break;
            case "DU;GET_LIST_OF_PROJECTS":
                r.AddRange(Folders(Instrument.ProjectsPath).Select(f => Tag(Project, Instrument.ProjectsPath + "\\" + f)));
                r.AddRange(Folders(Instrument.AutotestPath).Select(f => Tag(Autotest, Instrument.AutotestPath + "\\" + f)));
                r.Add(Done);
                break;
            case "DU;PROJECT_PREPARE":
                r.Add(IsName(get("PROJECT_NAME")) && Directory.Exists(instrument.Map(Instrument.ProjectsPath + "\\" + get("PROJECT_NAME"))) ? Done : Err(ErrNotFound));
                break;
            case "DU;CONVERT_PROJECT_TO_XML":
                Copy(r, get("PROJECT_PATH"), get("EXPORT_PATH"));
                break;
            case "DU;CONVERT_XML_TO_PROJECT":
                Copy(r, get("EXPORT_PATH"), FreePath(Instrument.ProjectsPath, get("PROJECT_PATH")));
                break;
            case "DU;CONVERT_AUTOTEST_GROUP_TO_XML":
                Copy(r, IsName(get("AUTOTEST_GROUP_PATH")) ? Instrument.AutotestPath + "\\" + get("AUTOTEST_GROUP_PATH") : null, get("EXPORT_PATH"));
                break;
            case "DU;CONVERT_XML_TO_AUTOTEST_GROUP":
                Copy(r, get("EXPORT_PATH"), FreePath(Instrument.AutotestPath, get("AUTOTEST_GROUP_PATH")));
                break;
            case "DU;AUTOTEST_GROUP_SELECT":
                var group = get("AUTOTEST_GROUP_NAME");
                var found = Folders(Instrument.AutotestPath).Contains(group);
                if (found)
                    instrument.SelectedAutotestGroup = group;
                r.Add(found ? Done : Err(ErrNotFound));
                break;
            case "DU;DATA_FROM_FILE_PATH":
                r.Add(Tag(Value, Instrument.CustomListFile));
                break;
            case "PV_MODULES_FILE_PATH":
                r.Add(Tag(Value, Instrument.PvModulesFile) + ";" + Tag(MaxModules, instrument.MaxPvModules) + ";" + Tag(ModuleRow, instrument.PvModuleRow));
                break;
            case "DU;ADD_LICENSE":
                var key = get("LICENSE");
                if (!string.IsNullOrWhiteSpace(key))
                    instrument.AddLicence(key);
                r.Add(string.IsNullOrWhiteSpace(key) ? Err(ErrInvalid) : Done);
                break;
            case "MOS;GET_COM_BUF_SIZE":
                r.Add(Tag(Value, instrument.ComBufSize));
                break;
            case "MOS;FILE_OPEN":
                r.Add(OpenFile(instrument.Map(get("FULLPATH")), get("FILE_TYPE") == "WRITE"));
                break;
            case "MOS;GET_FILE_SIZE":
                r.Add(OpenedFile(get("FILE_ID")) is FileStream sized ? Tag(Value, sized.Length) : Err(ErrNotFound));
                break;
            case "MOS;FILE_READ":
                if (OpenedFile(get("FILE_ID")) is FileStream input && int.TryParse(get("BLOCK_SIZE"), out var blockSize) && blockSize > 0)
                {
                    var block = new byte[blockSize];
                    var count = input.Read(block, 0, blockSize);
                    r.Add(Tag(FileData + "3", Encoding.ASCII.GetString(new DataIppPackage.HexEncoder().Encode(block.Take(count).ToList()).ToArray())));
                }
                else
                    r.Add(Err(ErrInvalid));
                break;
            case "MOS;FILE_WRITE":
                var decoder = get("DATA_TYPE") switch
                {
                    "1" => new DataIppPackage.Utf8Encoder(),
                    "2" => new DataIppPackage.Base64Encoder(),
                    "3" => (DataIppPackage.IEncoder)new DataIppPackage.HexEncoder(),
                    _ => null
                };
                if (OpenedFile(get("FILE_ID")) is FileStream output && output.CanWrite && decoder != null && get("BYTES") != null)
                {
                    var data = decoder.Decode(Encoding.UTF8.GetBytes(get("BYTES")).ToList()).ToArray();
                    output.Write(data, 0, data.Length);
                    r.Add(Done);
                }
                else
                    r.Add(Err(ErrInvalid));
                break;
            case "MOS;FILE_CLOSE":
                var closed = OpenedFile(get("FILE_ID"));
                if (closed != null)
                {
                    closed.Dispose();
                    files.Remove(int.Parse(get("FILE_ID")));
                }
                r.Add(closed == null ? Err(ErrNotFound) : Done);
                break;
            case "MOS;GET_PATH_CONTENT":
                var folder = instrument.Map(get("PATH"));
                if (folder != null && Directory.Exists(folder))
                {
                    r.AddRange(Directory.GetDirectories(folder).Select(Path.GetFileName).Order(StringComparer.Ordinal).Select(d => Tag(DirectoryTag, d)));
                    r.AddRange(Directory.GetFiles(folder).Select(Path.GetFileName).Order(StringComparer.Ordinal).Select(f => Tag(FileTag, f)));
                }
                r.Add(folder == null ? Err(ErrInvalid) : Done);
                break;
            case "MOS;MD":
                var made = instrument.Map(get("FULLPATH"));
                if (made != null)
                    Directory.CreateDirectory(made);
                r.Add(made == null ? Err(ErrInvalid) : Done);
                break;
            case "MOS;RD":
            case "MOS;RD_ALL":
                var removed = instrument.Map(get("PATH"));
                var exists = removed != null && Directory.Exists(removed);
                if (exists)
                    Directory.Delete(removed, true);
                r.Add(removed == null ? Err(ErrInvalid) : exists || name == "MOS;RD_ALL" ? Done : Err(ErrNotFound));
                break;
            case "MOS;RM":
                var deleted = instrument.Map(get("FULLPATH"));
                var present = deleted != null && File.Exists(deleted);
                if (present)
                    File.Delete(deleted);
                r.Add(deleted == null ? Err(ErrInvalid) : present ? Done : Err(ErrNotFound));
                break;
            default:
                r.Add(Err(ErrInvalid));
                break;
        }
        return r;
    }

    private FileStream OpenedFile(string id) => int.TryParse(id, out var key) && files.TryGetValue(key, out var stream) ? stream : null;

    private string OpenFile(string path, bool forWriting)
    {
        if (path == null)
            return Err(ErrInvalid);
        if (!forWriting && !File.Exists(path))
            return Err(ErrNotFound);
        if (forWriting)
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        files[++lastFileId] = forWriting ? new FileStream(path, FileMode.Create, FileAccess.Write) : new FileStream(path, FileMode.Open, FileAccess.Read);
        return Tag(Value, lastFileId);
    }

    private List<string> Folders(string path)
    {
        var folder = instrument.Map(path);
        return Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName).Order(StringComparer.Ordinal).ToList() : new List<string>();
    }

    private static bool IsName(string name) => !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(new[] { '\\', '/' }) < 0 && name != "." && name != "..";

    // The store path for a new project or group of this name: the name, or the name with the first free suffix.
    private string FreePath(string folder, string name)
    {
        if (!IsName(name))
            return null;
        var taken = Folders(folder);
        var free = name;
        for (var index = 1; taken.Contains(free, StringComparer.OrdinalIgnoreCase); index++)
            free = name + "_" + index;
        return folder + "\\" + free;
    }

    // Copies the folder "from" to "to" (replacing it), with PROGRESS lines per file, then OUTFILE:<to> and DONE.
    private void Copy(List<string> r, string from, string to)
    {
        string source = instrument.Map(from), target = instrument.Map(to);
        if (source == null || target == null || (source + "/").StartsWith(target + "/") || (target + "/").StartsWith(source + "/"))
        {
            r.Add(Err(ErrInvalid));
            return;
        }
        if (!Directory.Exists(source))
        {
            r.Add(Err(ErrNotFound));
            return;
        }
        if (Directory.Exists(target))
            Directory.Delete(target, true);
        var sourceFiles = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
        Directory.CreateDirectory(target);
        foreach (var dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(Path.Combine(target, Path.GetRelativePath(source, dir)));
        for (var i = 0; i < sourceFiles.Length; i++)
        {
            File.Copy(sourceFiles[i], Path.Combine(target, Path.GetRelativePath(source, sourceFiles[i])));
            r.Add(Tag(Progress, 100 * (i + 1) / sourceFiles.Length));
        }
        r.Add(Tag(OutFile, to));
        r.Add(Done);
    }

    public void Dispose()
    {
        foreach (var stream in files.Values)
            stream.Dispose();
        files.Clear();
    }
}
