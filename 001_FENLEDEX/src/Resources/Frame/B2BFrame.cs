/*
 * Lists the PNG frame files under the B2B frame directory, including subdirectories, in file-name
 * order and filtered by a suffix chosen from the paper type. Any failure is logged and yields an
 * empty list.
 */
using System;
using System.Collections.Generic;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;

namespace FENLEDEX.Resources.Frame {
	public static class B2BFrame {
		public static List<string> EnumPath(PaperType paperType) {
			string path = PathEx.GetDirectoryPath(DirectoryKey.B2BFrame);
			try {
				return FileEx.EnumB2BFrameFilesPath(path, System.IO.SearchOption.AllDirectories, new[] { "png" }, OrderBy.FileNameAsc, PaperTypeSuffix(paperType));
			} catch(Exception ex) {
				DebugLog.Error(null, ex);
				return new List<string>();
			}
		}

		/// <summary>
		/// Maps P, L, C and S to "_P", "_L", "_C" and "_S"; None and any other value leave the
		/// suffix null.
		/// </summary>
		private static string PaperTypeSuffix(PaperType paperType) {
			string paperSuffix = null;
			switch(paperType) {
			case PaperType.P:
				paperSuffix = "_P";
				break;
			case PaperType.L:
				paperSuffix = "_L";
				break;
			case PaperType.C:
				paperSuffix = "_C";
				break;
			case PaperType.S:
				paperSuffix = "_S";
				break;
			case PaperType.None:
				break;
			}
			return paperSuffix;
		}
	}
}
