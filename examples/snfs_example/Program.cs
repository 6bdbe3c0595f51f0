/*
 * Runs CsSnfsClient's Mount, GetDirectoryContent and ReadTextFile in that order, and stops at the
 * first step that fails. The client is disposed when the using block ends, on every path out of
 * it. The exit code is 2 for a usage error, 1 for a failed step and 0 otherwise.
 */
using System;
using snfs_cswrapper;

// Mounts the folder given on the command line, lists it and prints a file from it
// (the file named second, else the first file listed).
class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: snfs_example.exe <folder> [file]");
            return 2;
        }
        using (var client = new CsSnfsClient())
        {
            // The folder is passed as given on the command line, along with the fixed second
            // argument "EXAMPLE".
            if (!client.Mount(args[0], "EXAMPLE"))
            {
                Console.Error.WriteLine($"mount failed: {client.GetError()} {client.GetErrorString()}");
                return 1;
            }
            if (!client.GetDirectoryContent("", out string[] dirs, out string[] files))
            {
                Console.Error.WriteLine($"listing failed: {client.GetErrorString()}");
                return 1;
            }
            foreach (string d in dirs)
                Console.WriteLine(d + "/");
            foreach (string f in files)
                Console.WriteLine(f);
            // For example, given only a folder whose listing is a.txt and b.txt, this prints
            // a.txt; with no files and no second argument, the program ends with 0 after the
            // listing.
            string file = args.Length > 1 ? args[1] : files.Length > 0 ? files[0] : null;
            if (file == null)
                return 0;
            if (!client.ReadTextFile(file, out string text))
            {
                Console.Error.WriteLine($"reading {file} failed: {client.GetErrorString()}");
                return 1;
            }
            Console.WriteLine($"--- {file} ---");
            // Write rather than WriteLine, so the text is printed exactly as read, with no line
            // break added.
            Console.Write(text);
        }
        return 0;
    }
}
