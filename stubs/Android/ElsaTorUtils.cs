// Stands in for the app's Java utility plugin co.elsator.elsatorutils.ElsaTorUtils: unpacks a file from a
// zip (the APK) on a background thread; the game polls the progress and completion statics.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace co.elsator.elsatorutils
{
	public class ElsaTorUtils
	{
		public static volatile int extract_zip_progress;
		/// <summary>Set when the extraction ends, whether it succeeded or not.</summary>
		public static volatile bool extract_zip_completed;

		/// <summary>Extracts the entry whose name is file_name (in any folder of the zip) to output_folder_path/file_name.</summary>
		public static void extract_zip(string zip_file_path, string file_name, string output_folder_path)
		{
			extract_zip_progress = 0;
			extract_zip_completed = false;
			new Thread(() => {
				try {
					using (ZipArchive zip = ZipFile.OpenRead(zip_file_path)) {
						ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => e.Name == file_name);
						if (entry == null) {
							throw new FileNotFoundException(file_name + " is not in " + zip_file_path);
						}
						Directory.CreateDirectory(output_folder_path);
						byte[] buffer = new byte[81920];
						long done = 0;
						using (Stream input = entry.Open())
						using (Stream output = File.Create(Path.Combine(output_folder_path, file_name))) {
							int n;
							while ((n = input.Read(buffer, 0, buffer.Length)) > 0) {
								output.Write(buffer, 0, n);
								done += n;
								extract_zip_progress = (int)(done * 100 / Math.Max(entry.Length, 1));
							}
						}
					}
					extract_zip_progress = 100;
				} catch (Exception e) {
					Debug.Log("extract_zip failed: " + e.Message);
				}
				extract_zip_completed = true;
			}) { IsBackground = true }.Start();
		}
	}
}
