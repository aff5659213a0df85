/*
 * Reads the open-file list from DataSet XML and converts each row of the open_file table into an
 * OpenFile. CreateDataSet guarantees that a table with all expected columns exists, even for a
 * missing, empty or unreadable stream. That case loads as an empty list rather than failing. Load
 * then maps each row through CreateOpenFile, which uses CreateFileKey for the key and parses the
 * state and flag columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Loading.V1
{
    public class OpenFilesLoaderV1 : IOpenFilesLoader
    {
        private const string Namespace = "quarefen";
        private const string NamespacePrefix = "elranex";
        private const string DatasetName = "open_files";
        private const string TableName = "open_file";

        // Because of db backward compatibility, the values of following names are no related to their semantic.
        private const string FilePathColumn = "filepath";     // use as path to recent file path

        private const string TempDirectoryColumn = "tmpdir";
        private const string ProcessIdColumn = "procid";
        private const string StateColumn = "state";
        private const string AccessTimeColumn = "access_time";
        private const string ApplicationColumn = "app_name";
        private const string IsNewColumn = "is_new";
        private const string RealContentTypeColumn = "real_type";

        /// <summary>
        /// The full column set. CreateDataSet adds whichever of these the loaded table lacks, so
        /// every later lookup by name finds a column.
        /// </summary>
        private static readonly string[] Columns =
        [
            FilePathColumn,
TempDirectoryColumn,
ProcessIdColumn,
StateColumn,
AccessTimeColumn,
ApplicationColumn,
IsNewColumn,
RealContentTypeColumn,
        ];

        private Stream _stream;

        public OpenFilesLoaderV1(Stream stream)
        {
            _stream = stream;
        }

        public IEnumerable<OpenFile> Load()
        {
            DataSet openFilesDataSet = CreateDataSet(_stream);
            DataTable openFilesDataTable = openFilesDataSet.Tables[TableName];

            // Rows are converted in table order, and one bad row makes the whole load throw.
            var openFiles = new List<OpenFile>(openFilesDataTable.Rows.Count);
            foreach (DataRow row in openFilesDataTable.Rows)
            {
                OpenFile openFile = CreateOpenFile(row);
                openFiles.Add(openFile);
            }

            return openFiles;
        }

        private OpenFile CreateOpenFile(DataRow row)
        {
            // Unlike the other columns, temp directory and process id are read without a null
            // check. The row must hold text in both, and the process id must parse as an int.
            OpenFile openFile = new OpenFile
            {
                FileKey = CreateFileKey(row),
                TempDirectory = (string)row[TempDirectoryColumn],
                ProcessId = int.Parse((string)row[ProcessIdColumn])
            };

            string state = GetDataFromColumn(row, StateColumn);
            GetDataFromColumn(row, IsNewColumn);

            // A missing state stays null. Present text must name a FileState member, or Enum.Parse
            // throws.
            openFile.State = ParseFileState(state);
            openFile.AccessDateTime = GetDataFromColumn(row, AccessTimeColumn);
            openFile.ApplicationName = GetDataFromColumn(row, ApplicationColumn);
            openFile.RealType = GetDataFromColumn(row, RealContentTypeColumn);

            return openFile;
        }

        /// <summary>
        /// The is_new column picks the key type, while filepath always supplies the string. For
        /// example, is_new "True" gives a NewFileKey, and "false" or a missing value gives a
        /// LocalFileKey.
        /// </summary>
        private FileKey CreateFileKey(DataRow row)
        {
            string isNew = GetDataFromColumn(row, IsNewColumn);
            bool? isNewFile = ParseIsNew(isNew);
            if (isNewFile.HasValue && isNewFile.Value)
            {
                return new NewFileKey((string)row[FilePathColumn]);
            }

            return new LocalFileKey((string)row[FilePathColumn]);
        }

        private string GetDataFromColumn(DataRow row, string columnName)
        {
            // Turns DBNull into null, so optional columns read as null strings.
            return !row.IsNull(columnName) ? (string)row[columnName] : null;
        }

        private bool? ParseIsNew(string isNew)
        {
            // bool.Parse accepts "true" or "false" in any case and throws on any other text.
            return isNew != null ? bool.Parse(isNew) : (bool?)null;
        }

        private FileState? ParseFileState(string fileState)
        {
            return fileState != null ? (FileState?)Enum.Parse(typeof(FileState), fileState) : (FileState?)null;
        }

        private DataSet CreateDataSet(Stream stream)
        {
            DataSet openFilesDataSet = null;

            // A stream that fails to parse as XML is set to null here, so the next block starts
            // again from an empty named DataSet instead of a half-read one.
            if (stream != null && stream.Length != 0)
            {
                openFilesDataSet = new DataSet();
                try
                {
                    openFilesDataSet.ReadXml(stream);
                }
                catch (Exception)
                {
                    stream = null;
                }
            }

            // Also covers a null or empty stream from the start. A successfully read stream still
            // has nonzero length, so its DataSet is kept.
            if ((stream == null) || (stream.Length == 0))
            {
                openFilesDataSet = new DataSet(DatasetName);
                openFilesDataSet.Namespace = Namespace;
                openFilesDataSet.Prefix = NamespacePrefix;
            }

            DataTable openFilesTable = openFilesDataSet.Tables[TableName];

            // An XML document without this table gets an empty one, which makes Load return no
            // rows.
            if (openFilesTable == null)
            {
                openFilesTable = new DataTable(TableName);
                openFilesDataSet.Tables.Add(openFilesTable);
            }

            // Columns are added only when fewer than the expected count exist, and names already
            // present are skipped.
            if (openFilesTable.Columns.Count < Columns.Length)
            {
                foreach (string columnName in Columns)
                {
                    if (!openFilesTable.Columns.Contains(columnName))
                    {
                        openFilesTable.Columns.Add(columnName);
                    }
                }
            }

            // File path plus application name forms the key, so the same path may appear once per
            // application.
            openFilesTable.PrimaryKey = new DataColumn[]
            {
                openFilesTable.Columns[FilePathColumn],
                openFilesTable.Columns[ApplicationColumn]
            };

            return openFilesDataSet;
        }
    }
}
