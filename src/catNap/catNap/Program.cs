/*
 * Catalogs a path into a working file, then appends that file to the catalog file; it returns 1 on
 * a usage error or any exception.
 */
using System;

namespace catNap {
	public class Program {
		public static int Main(string[] args) {
			if (args.Length < 2) {
				Console.WriteLine("usage: catNap <path> <catalogFile> [volumeName] [mask]");
				return 1;
			}
			var cataloger = new cataloger();
			try {
				cataloger.catalog(args[0], args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : "*");
				cataloger.appendTo(args[1]);
				return 0;
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
				return 1;
			} finally {
				// Runs after both success and failure, so the working file is removed either way.
				cataloger.deleteWorkingFile();
			}
		}
	}
}
