/*
 * Parses SubRip-style subtitle text into timed lines and returns the text due at a given playback
 * time. The constructor splits the contents into blocks separated by blank lines, each holding an
 * index line, a time range line and text lines. get_active_subtitle then walks a cursor forward
 * through them as time grows, and sync_time repositions that cursor after a seek.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Subtitle {

    public SubtitleLine active_line;

	private List<SubtitleLine> lines = new List<SubtitleLine>();

    private List<int> separators = new List<int>();

    protected void init(string contents)
    {
        contents = contents.Replace("\r", string.Empty);
        // A last block with no line end after it gets one, so that it closes like the others.
        if (!contents.EndsWith("\n"))
        {
            contents += "\n";
        }

        List<string> line_contents = new List<string>(contents.Split('\n'));

        // Each entry is the line index where a block starts: 0, then one past every empty line.
        separators.Add(0);
        for (int i = 0; i < line_contents.Count; i++)
        {
            if (line_contents[i] == string.Empty)
            {
                separators.Add(i + 1);
            }
            
        }

        Debug.Log(separators.Count);

        for (int i = 0; i<separators.Count-1; i++)
        {
            int start_sep = separators[i];
            int end_sep = separators[i+1];

            int contents_length = end_sep - start_sep - 2 - 1;

            // Blocks without text, such as those formed by repeated blank lines, are skipped.
            if (contents_length > 0)
            {
                string final_contents = string.Empty;
                for (int content_index = 0; content_index < contents_length; content_index++)
                {
                    final_contents += line_contents[start_sep + 2 + content_index];
                    final_contents += "\n";
                }
                lines.Add(new SubtitleLine(line_contents[start_sep + 1], final_contents));
            }
        }
        // The cursor starts on the first line, or null when nothing parsed.
        active_line = lines.FirstOrDefault();
    }

    public Subtitle(string contents)
    {
        init(contents);
    }

    public string get_active_subtitle(int time_ms)
    {
        // Before the active line's start time, this returns empty and keeps the cursor where it
        // is.
        if (active_line != null && active_line.start_time <= time_ms)
        {
            if (time_ms < active_line.end_time)
            {
                return active_line.contents;
            }
            else
            {
                // Past a line's end the cursor moves to the next line only, and this call still
                // returns empty. With lines at 1000-2500 and 3000-4000, time 2600 advances and
                // returns empty, and time 3100 shows the second line. Lines must be in time order.
                int active_index = lines.IndexOf(active_line) + 1;
                if (lines.Count > active_index)
                {
                    active_line = lines[active_index];
                }
                else
                {
                    active_line = null;
                }
            }
        }
        return string.Empty;
    }

    public void sync_time(int time_ms)
    {
        // First line not yet ended at time_ms, or null if all lines have ended.
        active_line = lines.FirstOrDefault(l => l.end_time > time_ms);
    }
}

public class SubtitleLine {

    public int start_time;

    public int end_time;

    public string contents = string.Empty;

    public SubtitleLine(string time_string, string contents)
    {
        this.contents = contents;
        parse_time_span_string(time_string);
    }

    void parse_time_span_string(string time_string)
    {
        //  TimeSpan example -> 00:04:18,000 --> 00:04:20,858

        time_string = time_string.Replace(" --> ", "|");
        // Needs the exact ' --> ' separator; without it there is no second element and indexing it
        // throws.
        string[] start_end = time_string.Split('|');

        start_time = parse_time_string(start_end[0]);
        end_time = parse_time_string(start_end[1]);
    }

    int parse_time_string(string time_string)
    {
        //  Time string example -> 00:04:18,000

        string[] miliseconds = null;
        if (time_string.Contains(",")) {
            miliseconds = time_string.Split(',');
        } else if (time_string.Contains(".")) {
            miliseconds = time_string.Split('.');
        } else {
            // A time with neither a comma nor a period fraction, or without three colon parts,
            // gives -1.
            return -1;
        }
        string[] hour_min_sec = miliseconds[0].Split(':');
        if (hour_min_sec.Count() == 3) {
            // 00:04:18,000 gives (0*3600 + 4*60 + 18) * 1000 + 0 = 258000. The fraction is added
            // as a plain integer, so ',5' adds 5 ms, and a non-numeric part makes int.Parse throw.
            int result = ((int.Parse(hour_min_sec[0]) * 60 * 60 ) + int.Parse(hour_min_sec[1]) * 60 + int.Parse(hour_min_sec[2])) * 1000
            + int.Parse(miliseconds[1]);
            return result;
        }
        return -1;
    }
}
