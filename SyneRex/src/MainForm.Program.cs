/*
 * Edits three grids: the program operation sequence, the instruction test sequence and the program
 * point list, and converts stored byte codes and boolean text into display strings. Each operation
 * row keeps its ProgramOperationRowModel in Tag, so every insert or move has to put that Tag back,
 * and each structural change ends with a renumber of the index column. Edits to the program
 * sequence end by rebuilding the parameter grid, which first syncs pending parameter edits into
 * the model of the row it last showed. Instruction test edits end by saving the slot, and point
 * deletions end by saving the points and updating the usage monitor.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text.Json;
using System.Windows.Forms;
using System.Linq;

namespace SyneRex
{
    public partial class MainForm
    {
        /// <summary>
        /// Trims the text and then tries four state predicates before the fixed keyword table, so
        /// those state texts take priority over it. The keyword match ignores case: " on " becomes
        /// "ON" and gives true, while "maybe" returns false with value false. The text must not be
        /// null, because Trim is called on it directly.
        /// </summary>
        private static bool TryParseProgramBooleanValue(string text, out bool value)
        {
            string normalized = text.Trim();
            // Close is checked before open, and X before Y, so the first predicate that matches
            // decides the value.
            if (IsProgramXStateCloseText(normalized)) { value = true; return true; }
            if (IsProgramXStateOpenText(normalized)) { value = false; return true; }
            if (IsProgramYStateCloseText(normalized)) { value = true; return true; }
            if (IsProgramYStateOpenText(normalized)) { value = false; return true; }
            switch (normalized.ToUpperInvariant())
            {
                case "TRUE":
                case "CLOSE":
                case "STATE_CLOSE":
                case "ON":
                case "YES":
                case "1":
                    value = true;
                    return true;
                case "FALSE":
                case "OPEN":
                case "STATE_OPEN":
                case "OFF":
                case "NO":
                case "0":
                    value = false;
                    return true;
                default:
                    value = false;
                    return false;
            }
        }

        /// <summary>
        /// Shows a parsed compare value as "True" or "False". A value that cannot be parsed is
        /// shown as "True": "0" gives "False", but "abc" gives "True".
        /// </summary>
        private static string GetJumpIfInputBooleanCompareValueDisplay(string compareSource, string compareValue)
        {
            return TryParseProgramBooleanValue(compareValue, out bool parsed)
                ? (parsed ? "True" : "False")
                : "True";
        }

        /// <summary>
        /// Maps condition codes 0 to 5 onto comparison symbols. Any other byte falls back to "=",
        /// the same as code 0, so 9 also shows as "=".
        /// </summary>
        private static string DecodeProgramCondition(byte condition)
        {
            switch (condition)
            {
                case 0: return "=";
                case 1: return "<";
                case 2: return ">";
                case 3: return "<=";
                case 4: return ">=";
                case 5: return "<>";
                default: return "=";
            }
        }

        /// <summary>
        /// Only code 1 means counter-clockwise; 0, 2 and every other value show as "CW".
        /// </summary>
        private static string DecodeArcDirection(byte direction)
        {
            return direction == 1 ? "CCW" : "CW";
        }

        /// <summary>
        /// Codes 0, 1 and 2 map to "=", "+" and "-". Any other code shows as plain assignment.
        /// </summary>
        private static string DecodeVarAssignMode(byte mode)
        {
            switch (mode)
            {
                case 0: return "=";
                case 1: return "+";
                case 2: return "-";
                default: return "=";
            }
        }

        /// <summary>
        /// Passing Rows.Count appends the new row, and the clamp in the insert keeps that index
        /// valid.
        /// </summary>
        private void AddSelectedProgramOperation()
        {
            string opType = GetSelectedProgramOperationType();
            if (string.IsNullOrWhiteSpace(opType)) return;
            InsertProgramOperationRow(dgvProgramSequence.Rows.Count, opType);
        }

        private void InsertSelectedProgramOperationAbove()
        {
            string opType = GetSelectedProgramOperationType();
            if (string.IsNullOrWhiteSpace(opType)) return;

            // With no current cell the fallback index is Rows.Count, so the new operation is
            // appended instead of inserted above.
            int rowIndex = dgvProgramSequence.CurrentCell?.RowIndex ?? dgvProgramSequence.Rows.Count;
            InsertProgramOperationRow(rowIndex, CreateNewProgramOperationModel(opType));
        }

        /// <summary>
        /// Prefers the Type held by the option in the row's Tag. Without one it reads the command
        /// cell's text, and it returns null when no row is current.
        /// </summary>
        private string GetSelectedProgramOperationType()
        {
            DataGridViewRow selectedRow = dgvProgramTypes.CurrentRow;
            if (selectedRow?.Tag is ProgramOperationTypeOption option)
            {
                return option.Type;
            }

            return selectedRow?.Cells[colProgramTypeCommand.Name].Value?.ToString();
        }

        private void InsertProgramOperationRow(int rowIndex, string opType)
        {
            InsertProgramOperationRow(rowIndex, CreateNewProgramOperationModel(opType));
        }

        /// <summary>
        /// Clamps the index into 0..Rows.Count: with 3 rows, 7 becomes 3 (append) and -2 becomes 0.
        /// The index and summary cells start blank, and the renumber after insertion fills the
        /// index of this row and of every row it pushed down. Setting selectAfterInsert to false
        /// skips both the selection and the parameter grid rebuild.
        /// </summary>
        private void InsertProgramOperationRow(int rowIndex, ProgramOperationRowModel model, bool selectAfterInsert = true)
        {
            int targetIndex = Math.Max(0, Math.Min(rowIndex, dgvProgramSequence.Rows.Count));
            dgvProgramSequence.Rows.Insert(targetIndex, new object[]
            {
                model.Label,
                "",
                GetProgramOperationDisplayType(model.Type),
                "",
                GetProgramOperationDefaultSize(model.Type).ToString()
            });

            DataGridViewRow row = dgvProgramSequence.Rows[targetIndex];
            row.Tag = model;
            UpdateProgramOperationRowFromModel(row, model);
            RenumberProgramOperationRows();
            if (selectAfterInsert)
            {
                SelectProgramOperationRow(targetIndex);
                RefreshProgramParamGrid();
            }
        }

        /// <summary>
        /// Removes only the current row and does not choose a new selection. The parameter grid is
        /// rebuilt from whatever cell the grid makes current after the removal.
        /// </summary>
        private void DeleteSelectedProgramOperation()
        {
            if (dgvProgramSequence.CurrentCell == null) return;
            int rowIndex = dgvProgramSequence.CurrentCell.RowIndex;
            if (rowIndex < 0 || rowIndex >= dgvProgramSequence.Rows.Count) return;

            dgvProgramSequence.Rows.RemoveAt(rowIndex);
            RenumberProgramOperationRows();
            RefreshProgramParamGrid();
        }

        /// <summary>
        /// The delta is an offset such as -1 (up) or +1 (down). A target outside the grid aborts
        /// the move, so the top row cannot move up and the bottom row cannot move down.
        /// </summary>
        private void MoveSelectedProgramOperation(int delta)
        {
            if (dgvProgramSequence.CurrentCell == null) return;
            int oldIndex = dgvProgramSequence.CurrentCell.RowIndex;
            int newIndex = oldIndex + delta;
            if (oldIndex < 0 || oldIndex >= dgvProgramSequence.Rows.Count) return;
            if (newIndex < 0 || newIndex >= dgvProgramSequence.Rows.Count) return;

            // Pending parameter edits are flushed while the recorded source row index still names
            // this row; after the move that index would point at a different operation.
            SyncProgramParamsFromGrid();
            object[] values = GetRowValues(dgvProgramSequence.Rows[oldIndex]);
            // Remove and Insert create a fresh row, so the cell values and the model in Tag are
            // copied out first and restored on the new row.
            object model = dgvProgramSequence.Rows[oldIndex].Tag;
            dgvProgramSequence.Rows.RemoveAt(oldIndex);
            dgvProgramSequence.Rows.Insert(newIndex, values);
            dgvProgramSequence.Rows[newIndex].Tag = model;
            RenumberProgramOperationRows();
            SelectProgramOperationRow(newIndex);
            RefreshProgramParamGrid();
        }

        /// <summary>
        /// Returns -1 when the grid is null, has no current cell or reports an index outside its
        /// rows.
        /// </summary>
        private int GetInstructionTestSelectedRowIndex()
        {
            if (dgvInstructionTestSequence?.CurrentCell == null) return -1;
            int rowIndex = dgvInstructionTestSequence.CurrentCell.RowIndex;
            if (rowIndex < 0 || rowIndex >= dgvInstructionTestSequence.Rows.Count) return -1;
            return rowIndex;
        }

        private void InsertSelectedInstructionTestOperationAbove()
        {
            string opType = GetSelectedProgramOperationType();
            if (string.IsNullOrWhiteSpace(opType)) return;

            // Falls back to appending when no cell is current, and to index 0 when the grid itself
            // is null.
            int rowIndex = dgvInstructionTestSequence?.CurrentCell?.RowIndex ?? dgvInstructionTestSequence?.Rows.Count ?? 0;
            InsertInstructionTestOperationRow(rowIndex, CreateNewProgramOperationModel(opType));
            // Each edit to the test sequence is saved to the slot straight away.
            SaveInstructionTestSlotFromGrid();
        }

        /// <summary>
        /// Uses the same row layout as the program sequence minus the label column, with the
        /// default size formatted in the invariant culture. Clamping and renumbering work the same
        /// way.
        /// </summary>
        private void InsertInstructionTestOperationRow(int rowIndex, ProgramOperationRowModel model, bool selectAfterInsert = true)
        {
            if (dgvInstructionTestSequence == null) return;
            int targetIndex = Math.Max(0, Math.Min(rowIndex, dgvInstructionTestSequence.Rows.Count));
            dgvInstructionTestSequence.Rows.Insert(targetIndex, new object[]
            {
                "",
                GetProgramOperationDisplayType(model.Type),
                "",
                GetProgramOperationDefaultSize(model.Type).ToString(CultureInfo.InvariantCulture)
            });

            DataGridViewRow row = dgvInstructionTestSequence.Rows[targetIndex];
            row.Tag = model;
            UpdateInstructionTestOperationRowFromModel(row, model);
            RenumberInstructionTestOperationRows();
            if (selectAfterInsert) SelectInstructionTestOperationRow(targetIndex);
        }

        /// <summary>
        /// After removal the row now at the same index is selected, or the new last row: deleting
        /// index 4 of 5 rows leaves 4 rows and selects index 3.
        /// </summary>
        private void DeleteSelectedInstructionTestOperation()
        {
            int rowIndex = GetInstructionTestSelectedRowIndex();
            if (rowIndex < 0) return;
            dgvInstructionTestSequence.Rows.RemoveAt(rowIndex);
            RenumberInstructionTestOperationRows();
            if (dgvInstructionTestSequence.Rows.Count > 0)
                SelectInstructionTestOperationRow(Math.Min(rowIndex, dgvInstructionTestSequence.Rows.Count - 1));
            SaveInstructionTestSlotFromGrid();
        }

        /// <summary>
        /// Moves a row in the same way as the program sequence but without a parameter sync.
        /// Because the -1 check comes first, a null grid or missing selection returns before the
        /// row count is read.
        /// </summary>
        private void MoveSelectedInstructionTestOperation(int delta)
        {
            int oldIndex = GetInstructionTestSelectedRowIndex();
            int newIndex = oldIndex + delta;
            if (oldIndex < 0 || oldIndex >= dgvInstructionTestSequence.Rows.Count) return;
            if (newIndex < 0 || newIndex >= dgvInstructionTestSequence.Rows.Count) return;

            object[] values = GetRowValues(dgvInstructionTestSequence.Rows[oldIndex]);
            object model = dgvInstructionTestSequence.Rows[oldIndex].Tag;
            dgvInstructionTestSequence.Rows.RemoveAt(oldIndex);
            dgvInstructionTestSequence.Rows.Insert(newIndex, values);
            dgvInstructionTestSequence.Rows[newIndex].Tag = model;
            RenumberInstructionTestOperationRows();
            SelectInstructionTestOperationRow(newIndex);
            SaveInstructionTestSlotFromGrid();
        }

        private void AddProgramPointRow()
        {
            InsertProgramPointRow(dgvProgramPoints.Rows.Count);
        }

        private void InsertProgramPointAbove()
        {
            int rowIndex = dgvProgramPoints.CurrentCell?.RowIndex ?? dgvProgramPoints.Rows.Count;
            InsertProgramPointRow(rowIndex);
        }

        /// <summary>
        /// A new point starts with two blank cells followed by four "0" cells. The index cell is
        /// filled by the renumber.
        /// </summary>
        private void InsertProgramPointRow(int rowIndex)
        {
            int targetIndex = Math.Max(0, Math.Min(rowIndex, dgvProgramPoints.Rows.Count));
            dgvProgramPoints.Rows.Insert(targetIndex, new object[]
            {
                "", "", "0", "0", "0", "0"
            });
            RenumberProgramPointRows();
            SelectProgramPointRow(targetIndex);
        }

        /// <summary>
        /// Deletes every fully selected row except the new-row placeholder, or only the current row
        /// when no whole rows are selected.
        /// </summary>
        private void DeleteSelectedProgramPoint()
        {
            if (dgvProgramPoints.Rows.Count == 0) return;
            List<int> rowIndices = dgvProgramPoints.SelectedRows
                .Cast<DataGridViewRow>()
                .Where(row => !row.IsNewRow)
                .Select(row => row.Index)
                .OrderByDescending(rowIndex => rowIndex)
                .ToList();
            if (rowIndices.Count == 0 && dgvProgramPoints.CurrentCell != null)
            {
                int currentRowIndex = dgvProgramPoints.CurrentCell.RowIndex;
                if (currentRowIndex >= 0 && currentRowIndex < dgvProgramPoints.Rows.Count)
                    rowIndices.Add(currentRowIndex);
            }
            if (rowIndices.Count == 0) return;

            int firstDeletedIndex = rowIndices.Min();
            // The loading flag is held while rows are removed and renumbered, and the finally
            // block clears it even if a removal throws.
            _programPointGridLoading = true;
            try
            {
                foreach (int rowIndex in rowIndices)
                    dgvProgramPoints.Rows.RemoveAt(rowIndex);
                RenumberProgramPointRows();
            }
            finally
            {
                _programPointGridLoading = false;
            }
            // Selection goes to the first deleted position, clamped to the new last row.
            if (dgvProgramPoints.Rows.Count > 0)
                SelectProgramPointRow(Math.Min(firstDeletedIndex, dgvProgramPoints.Rows.Count - 1));
            // Saving happens after the flag is cleared so the points are read from the finished
            // grid.
            SaveProgramPointsFromUi();
            UpdateProgramUsageMonitor();
        }

        private void RenumberProgramOperationRows()
        {
            for (int i = 0; i < dgvProgramSequence.Rows.Count; i++)
            {
                dgvProgramSequence.Rows[i].Cells[colProgramSeqIndex.Name].Value = i.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void RenumberInstructionTestOperationRows()
        {
            if (dgvInstructionTestSequence == null) return;
            for (int i = 0; i < dgvInstructionTestSequence.Rows.Count; i++)
            {
                dgvInstructionTestSequence.Rows[i].Cells[colInstructionTestSeqIndex.Name].Value = i.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void RenumberProgramPointRows()
        {
            for (int i = 0; i < dgvProgramPoints.Rows.Count; i++)
            {
                dgvProgramPoints.Rows[i].Cells[colProgramPointIndex.Name].Value = i.ToString();
            }
        }

        /// <summary>
        /// Rows whose Tag is not an operation model keep their old summary text.
        /// </summary>
        private void RefreshProgramOperationSummaries()
        {
            if (dgvProgramSequence == null) return;
            foreach (DataGridViewRow row in dgvProgramSequence.Rows)
            {
                if (row.Tag is ProgramOperationRowModel model)
                {
                    row.Cells[colProgramSeqSummary.Name].Value = BuildProgramOperationSummary(model);
                }
            }
        }

        private void RefreshInstructionTestOperationSummaries()
        {
            if (dgvInstructionTestSequence == null) return;
            foreach (DataGridViewRow row in dgvInstructionTestSequence.Rows)
            {
                if (row.Tag is ProgramOperationRowModel model)
                    row.Cells[colInstructionTestSeqSummary.Name].Value = BuildProgramOperationSummary(model);
            }
        }

        private void SelectProgramOperationRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= dgvProgramSequence.Rows.Count) return;
            dgvProgramSequence.ClearSelection();
            dgvProgramSequence.Rows[rowIndex].Selected = true;
            // The current cell is moved to the type column so that later CurrentCell.RowIndex
            // reads return this row.
            dgvProgramSequence.CurrentCell = dgvProgramSequence.Rows[rowIndex].Cells[colProgramSeqType.Name];
        }

        private void SelectInstructionTestOperationRow(int rowIndex)
        {
            if (dgvInstructionTestSequence == null || rowIndex < 0 || rowIndex >= dgvInstructionTestSequence.Rows.Count) return;
            dgvInstructionTestSequence.ClearSelection();
            dgvInstructionTestSequence.Rows[rowIndex].Selected = true;
            dgvInstructionTestSequence.CurrentCell = dgvInstructionTestSequence.Rows[rowIndex].Cells[colInstructionTestSeqType.Name];
        }

        private void SelectProgramPointRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= dgvProgramPoints.Rows.Count) return;
            dgvProgramPoints.ClearSelection();
            dgvProgramPoints.Rows[rowIndex].Selected = true;
            dgvProgramPoints.CurrentCell = dgvProgramPoints.Rows[rowIndex].Cells[colProgramPointX.Name];
        }

        /// <summary>
        /// Skipped entirely while the program UI is loading. Otherwise it syncs the previously
        /// shown row's edits before clearing the parameter rows, then rebuilds them from the
        /// current sequence row's model.
        /// </summary>
        private void RefreshProgramParamGrid()
        {
            if (_programUiLoading) return;

            SyncProgramParamsFromGrid();
            // The refreshing flag stays true while rows are cleared and rebuilt, and the finally
            // block resets it on the early returns as well.
            _programParamGridRefreshing = true;
            try
            {
                dgvProgramParams.Rows.Clear();

                if (dgvProgramSequence.CurrentCell == null)
                {
                    // -1 records that the parameter grid belongs to no sequence row, so there is
                    // no source row for the next sync.
                    _programParamSourceRowIndex = -1;
                    return;
                }

                int rowIndex = dgvProgramSequence.CurrentCell.RowIndex;
                if (rowIndex < 0 || rowIndex >= dgvProgramSequence.Rows.Count)
                {
                    _programParamSourceRowIndex = -1;
                    return;
                }

                _programParamSourceRowIndex = rowIndex;
                ProgramOperationRowModel model = GetProgramOperationModel(dgvProgramSequence.Rows[rowIndex]);
                AddProgramParamRowsForModel(model);
            }
            finally
            {
                _programParamGridRefreshing = false;
            }
        }
    }
}
