using System;
using System.IO;

namespace catNap {
	public class cataloger {

		public string workingFile {
			get {
				return myOutputFile;
			}
		}
		private string myOutputFile = null;

		private class fileWriter {
			public FileStream stream { get; set; }
			public StreamWriter writer { get; set; }

			public void close() {
				if (writer != null) {
					try {
						writer.Close();
					} catch (Exception ex) {
						throw ex;
					}
				}
				if (stream != null) {
					try {
						stream.Close();
					} catch (Exception ex) {
						throw ex;
					}
				}
			}
		}


		public cataloger() {
			// GetTempFileName creates the file on disk; it remains until deleteWorkingFile is
			// called.
			myOutputFile = Path.GetTempFileName();
		}

		public void catalog(string rootPath, string volumeName = "", string mask = "*") {
			// getVolumeName takes the first two characters, e.g. "e:", as the drive, so a drive
			// letter is required.
			if (string.IsNullOrEmpty(rootPath) || rootPath.Length < 2 || rootPath[1] != ':') { throw new Exception("Cannot use path '" + rootPath + "' path must be of the form 'e:\\path', where 'e' is the drive letter"); }

			fileWriter fileWriter = null;
			try {
				fileWriter = openOutputFile();
			} catch (Exception ex) {
				throw ex;
			}

			try {
				volumeName = getVolumeName(rootPath, volumeName);
				// Output begins with the volume name in angle brackets, followed by one full path
				// per line.
				fileWriter.writer.WriteLine("<" + volumeName + ">");

				var directory = new DirectoryInfo(rootPath);
				var files = directory.GetFiles(mask, SearchOption.AllDirectories);

				// spew out the name of the files, one per line
				foreach (var file in files) {
					fileWriter.writer.WriteLine(file.FullName);
				}
			} finally {
				try {
					fileWriter.close();
				} catch (Exception ex) {
					throw ex;
				}
			}
		}

		private string getVolumeName(string rootPath, string volumeName) {
			if (string.IsNullOrEmpty(volumeName)) {
				var drive = new DriveInfo(rootPath.Substring(0, 2));
				volumeName = drive.VolumeLabel;
				if (string.IsNullOrEmpty(volumeName)) volumeName = "(Untitled)";
			}
			return volumeName;
		}

		private fileWriter openOutputFile() {
			var fileWriter = new fileWriter();
			try {
				// FileMode.Create truncates, so each catalog call replaces the working file's
				// previous contents.
				fileWriter.stream = new FileStream(myOutputFile, FileMode.Create, FileAccess.Write);
				fileWriter.writer = new StreamWriter(fileWriter.stream);
			} catch (Exception ex) {
				throw ex;
			}
			return fileWriter;
		}

		public void appendTo(string filename) {
			var sourceFilename = filename;
			bool isGZip = false;

			// A .gz catalog is appended to in its decompressed form and recompressed afterwards.
			if (Path.GetExtension(filename).ToLower() == ".gz") {
				sourceFilename = GZipper.decompress(filename);
				isGZip = true;
			}

			FileStream catalogFile = null;
			FileStream outFile = null;
			StreamReader streamReader = null;
			StreamWriter streamWriter = null;

			try {
				// Append creates the catalog if it does not exist.
				catalogFile = new FileStream(sourceFilename, FileMode.Append, FileAccess.Write);
				outFile = new FileStream(myOutputFile, FileMode.Open, FileAccess.Read);
				streamWriter = new StreamWriter(catalogFile);
				streamReader = new StreamReader(outFile);
				while (!streamReader.EndOfStream) {
					streamWriter.WriteLine(streamReader.ReadLine());
				}
			} catch (Exception ex) {
				throw ex;
			} finally {
				if (streamReader != null) streamReader.Close();
				if (streamWriter != null) streamWriter.Close();

				if (outFile != null) outFile.Close();
				if (catalogFile != null) catalogFile.Close();
			}

			// The original archive is copied to .bak before it is deleted, so a failed
			// recompression still leaves the old catalog recoverable. The decompressed file is
			// removed only after compression succeeds.
			if (isGZip) {
				try
				{
					if (File.Exists(filename + ".bak")) File.Delete(filename + ".bak");
					File.Copy(filename, filename + ".bak");
					File.Delete(filename);
					GZipper.compressFile(sourceFilename, filename);
					File.Delete(sourceFilename);
				} catch (Exception ex) {
					throw ex;
				}
			}
		}

		public void deleteWorkingFile() {
			try {
				File.Delete(myOutputFile);
			} catch (Exception ex) {
				throw ex;
			}
		}
	}
}
