/*
 * Helpers that write PNG bytes into a configured output directory and that turn a typed TableView
 * into one whose rows are ExpandoObjects with string fields Data1, Data2 and so on. Output paths
 * are built from a name plus underscore-joined identifiers, and an existing file with that path is
 * reused, not rewritten. Row conversion reads fields named _DataN from each source row by
 * reflection, and a callback picks N for each header.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;


namespace TSMS_API.Web
{

    public static class Util
    {
        public static string GetOutputDir()
        {
            // A relative OutputDir is resolved against the working directory. The directory is
            // created on demand, so writers can assume it exists.
            var dir = Path.GetFullPath(API.Settings.Instance.OutputDir);
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            return dir;
        }

        public static string OutputImage(byte[] bytes, String name, params int[] identifiers)
        {
            var dir = GetOutputDir();
            var builder = new StringBuilder(name);
            // For example, name "chart" with identifiers 3 and 7 gives chart_3_7.png.
            for (int i = 0; i < identifiers.Length; i++)
                builder.Append("_" + identifiers[i].ToString());
            var path = dir + @"\" + builder.ToString() + ".png";
            // When the file exists, its path is returned and the bytes are not written, so new
            // content under the same name and identifiers keeps the older image.
            if (File.Exists(path)) return path;
            FileStream file = null;
            try
            {
                // FileShare.Read lets readers open the file during the write, and the finally
                // block closes the handle even if Write throws.
                file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
                file.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                if (file != null) file.Close();
            }
            return path;
        }

        public static Object GetAttr<T>(T t, string name)
        {
            var clazz = t.GetType();
            // Only instance fields are searched, public or not; properties are not. A missing name
            // leaves field null, so GetValue throws NullReferenceException.
            var field = clazz.GetField(name, System.Reflection.BindingFlags.NonPublic  |  System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            return field.GetValue(t);
        }


        public static API.TableView<ExpandoObject> ToGenericTableView<T>(this API.TableView<T> src)
        {
            return Util.ToGenericTableView<T>(src, (i, row, newRow) =>
            {
                // With the default mapping, the header at position 0 reads _Data1, position 1
                // reads _Data2, and so on.
                return i+1;
            });
        }

        public static API.TableView<ExpandoObject> ToGenericTableView<T>(this API.TableView<T> src, Func<int, dynamic, ExpandoObject,int> handleRow)
        {
            API.TableView<ExpandoObject> dst = new API.TableView<ExpandoObject>();
            dst.Headers = src.Headers;
            foreach (T row in src.Rows)
            {
                dynamic newRow = new ExpandoObject();
                var fields = newRow as IDictionary<string, Object>;
                int i = 0;

                foreach (var header in dst.Headers)
                {
                    // The callback gets the zero-based position, and i++ leaves i one-based for
                    // the output key. A return of 0 skips the header, so no DataN key is added for
                    // it. For example, at position 2 a return of 5 reads _Data5 into Data3. The
                    // callback also receives newRow, so it can add fields of its own.
                    int k = handleRow(i++, row, newRow);
                    if (k == 0) continue;
                    var value = GetAttr<T>(row, "_Data" + k);
                    // Null field values become empty strings; any other value is stored through
                    // ToString.
                    if (value != null)
                        fields["Data" + i] = value.ToString();
                    else
                        fields["Data" + i] = "";
                }
                dst.Rows.Add(newRow);
            }
            return dst;
        }
    }


}
