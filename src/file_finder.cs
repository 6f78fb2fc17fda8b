/*
 * Lists one directory at a time for a file picker. current_path is static and shared by every
 * instance. find() resolves a path, falls back to default_path and then to emergency_path when it
 * is missing, and fills files (optionally filtered by suffix) and directories (dot-folders
 * hidden). It updates current_path only after both lists are built. The constructor overwrites
 * emergency_path from file_io_unity and lists current_path at once.
 */
using System.Collections.Generic;
using System.IO;

public class file_finder
{
    public static string default_path = "/sdcard/Download";
    public static string current_path = "/sdcard/Download";
    public static string emergency_path = "/sdcard";

    public List<string> files;
    public List<string> directories;
    public List<string> search_results;
    public List<string> filters;
    private string filter = string.Empty;
    private bool hide_dot_folder = true;

    /// <summary>
    /// filter is a comma-separated list of suffixes such as ".png,.jpg"; the empty default lists
    /// every file.
    /// </summary>
    public file_finder(string filter = "")
    {
        emergency_path = file_io_unity.get_instance().get_external_storage_path();
        this.filter = filter;

        if (this.filter != string.Empty)
        {
            // Entries are neither trimmed nor lowercased, while file names are lowercased before
            // the EndsWith test.
            this.filters = new List<string>(filter.Split(','));
        }

        this.find(file_finder.current_path, true);
    }

    public void find(string path, bool relative = true)
    {
        try
        {
            // ".." goes to up() before any combining, whatever relative is.
            if (path == "..")
            {
                this.up();
                return;
            }

            if (relative)
            {
                // Path.Combine returns path unchanged when it is rooted, so the absolute paths
                // held in directories work with relative left true.
                path = Path.Combine(file_finder.current_path, path);
            }

            // Fallback chain: the requested path, then default_path, then emergency_path, which is
            // used without a check.
            if (!Directory.Exists(path))
            {
                path = file_finder.default_path;

                if (!Directory.Exists(path))
                {
                    path = file_finder.emergency_path;
                }
            }

            if (this.filter != string.Empty)
            {
                // copy
                files = new List<string>();
                foreach (string file in new List<string>(Directory.GetFiles(path)))
                {
                    foreach (string f in filters)
                    {
                        // A file that matches several filters is added once per match, e.g.
                        // "a.png" with filters ".png,png" appears twice.
                        if (file.ToLower().EndsWith(f))
                        {
                            files.Add(file);
                        }
                    }
                }
            }
            else
            {
                this.files = new List<string>(Directory.GetFiles(path));
            }

            if (hide_dot_folder)
            {
                directories = new List<string>();

                foreach (string d in Directory.GetDirectories(path))
                {
                    // Hides each directory whose last path segment starts with '.'.
                    if (Path.GetFileName(d)[0] != '.')
                    {
                        directories.Add(d);
                    }
                }
            }
            else
            {
                this.directories = new List<string>(Directory.GetDirectories(path));
            }

            // Any exception skips this step, so current_path stays as it was, although files may
            // already have been replaced.
            current_path = path;
        }
        catch
        {
        }
    }

    public void up()
    {
        try
        {
            // At the root GetDirectoryName returns null, Path.Combine inside find throws, and
            // find's catch leaves the state unchanged.
            this.find(Path.GetDirectoryName(file_finder.current_path), true);

        }
        catch
        {
        }
    }

    public string get_full_path(string partial_path)
    {
        return Path.Combine(file_finder.current_path, partial_path);
    }

    public static bool Exists(string path)
    {
        return File.Exists(path);
    }

    public static string Combine(string path_1, string path_2)
    {
        return Path.Combine(path_1, path_2);
    }
}
