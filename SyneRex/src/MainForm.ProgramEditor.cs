/*
 * Edits motion programs as steps plus a point table, and shows how many image bytes each uses.
 * Each step row in dgvProgramSequence or dgvInstructionTestSequence carries a
 * ProgramOperationRowModel in its Tag. ProgramOperationTypeOptions gives each step type its
 * default parameters, display name and byte size. Selecting a step rebuilds the parameter grid,
 * whose rows point back to the same model, and editing a value there writes it into that model and
 * redraws the step's row. Point edits are copied into _programPoints, and the sequence,
 * instruction test and point paths all end by recomputing the usage table.
 */
using System.Globalization;

namespace SyneRex
{
    public partial class MainForm
    {
        /// <summary>
        /// Image size of one point in the point table: X, Y, Z and R as 4-byte values.
        /// </summary>
        private const int ProgramPointImageSize = 16;

        /// <summary>
        /// The operations that can be added to a program, in the order dgvProgramTypes lists them.
        /// </summary>
        private static readonly ProgramOperationTypeOption[] ProgramOperationTypeOptions =
        {
            new ProgramOperationTypeOption("move_point", "移动到点", "移动到点位表中的点",
                ("point", "0", $"点位序号，或变量 V0~V{ProgramVariableCount - 1}"),
                ("offset_id", NoCompensationIdText, $"补偿ID 0~{OffsetIdCount - 1}，{NoCompensationIdText} 为不补偿")),
            new ProgramOperationTypeOption("arc", "圆弧", "从当前位置绕圆心点走圆弧到终点",
                ("end_point", "1", "终点序号"),
                ("center_point", "0", "圆心点序号"),
                ("direction", "0", "0=CW 顺时针，1=CCW 逆时针")),
            new ProgramOperationTypeOption("set_output", "输出", "设置输出口",
                ("output", "Y" + VACUUM_Y_IO_INDEX, $"输出口 Y0~Y{Y_IO_STATUS_COUNT - 1}"),
                ("value", "CLOSE", "CLOSE 或 OPEN")),
            new ProgramOperationTypeOption("jump_if_input", "输入跳转", "输入等于比较值时跳转",
                ("input", "X0", $"输入口 X0~X{PhysicalXInputCount - 1}"),
                ("compare_value", "True", "True 或 False"),
                ("target", ProgramJumpTargetCurrentRowText, $"目标行号，或 {ProgramJumpTargetCurrentRowText}")),
            new ProgramOperationTypeOption("var_assign", "变量赋值", "给变量赋值、加或减",
                ("variable", "0", $"变量 0~{ProgramVariableCount - 1}，或 {ProgramSystemCountVariableText}"),
                ("mode", "0", "0 =，1 +，2 -"),
                ("value", "0", "数值")),
            new ProgramOperationTypeOption("jump_if_var", "变量跳转", "变量满足条件时跳转",
                ("variable", "0", $"变量 0~{ProgramVariableCount - 1}，或 {ProgramSystemCountVariableText}"),
                ("condition", "0", "0 =，1 <，2 >，3 <=，4 >=，5 <>"),
                ("value", "0", "数值"),
                ("target", ProgramJumpTargetCurrentRowText, $"目标行号，或 {ProgramJumpTargetCurrentRowText}")),
            new ProgramOperationTypeOption("run_motor", "运行电机", "以给定速度运行电机",
                ("motor", "M0", $"电机 M0~M{DisplayMotorNameCount - 1}"),
                ("mode", ProgramRunMotorModeContinuous, $"{ProgramRunMotorModeContinuous}={ProgramRunMotorModeContinuousText}，{ProgramRunMotorModeFixedPulses}={ProgramRunMotorModeFixedPulsesText}"),
                ("speed_hz", MotorDefaultRateHz.ToString(CultureInfo.InvariantCulture), $"速度(Hz)，最大 {ProgramRunMotorMaxSpeedHz}"),
                ("pulses", "0", "固定脉冲模式的脉冲数"))
        };

        /// <summary>
        /// Sequence row that the param grid was built from; -1 when it shows no step.
        /// </summary>
        private int _programParamSourceRowIndex = -1;

        /// <summary>
        /// Steps saved per program slot; slot ProgramTestSlotIndex holds the instruction test steps.
        /// The active slot's steps live in dgvProgramSequence.
        /// </summary>
        private readonly List<ProgramOperationRowModel>[] _programSlotOperations =
            Enumerable.Range(0, ProgramSlotCount).Select(_ => new List<ProgramOperationRowModel>()).ToArray();

        /// <summary>
        /// The point table: X, Y, Z and R of each point, in row order.
        /// </summary>
        private readonly List<int[]> _programPoints = new List<int[]>();

        /// <summary>
        /// Each check is an exact, case-sensitive ordinal match against one state text, so any
        /// other spelling or casing matches none of the four.
        /// </summary>
        private static bool IsProgramXStateCloseText(string text) => string.Equals(text, ProgramXStateCloseText, StringComparison.Ordinal);
        private static bool IsProgramXStateOpenText(string text) => string.Equals(text, ProgramXStateOpenText, StringComparison.Ordinal);
        private static bool IsProgramYStateCloseText(string text) => string.Equals(text, ProgramYStateCloseText, StringComparison.Ordinal);
        private static bool IsProgramYStateOpenText(string text) => string.Equals(text, ProgramYStateOpenText, StringComparison.Ordinal);

        /// <summary>
        /// Returns null for a type not in the catalog, which callers turn into raw type text, no
        /// parameters or a 4-byte size.
        /// </summary>
        private static ProgramOperationTypeOption? FindProgramOperationTypeOption(string type) =>
            ProgramOperationTypeOptions.FirstOrDefault(option => option.Type == type);

        /// <summary>
        /// A new step of the given type with its parameters at their defaults.
        /// </summary>
        private static ProgramOperationRowModel CreateNewProgramOperationModel(string opType)
        {
            ProgramOperationRowModel model = new ProgramOperationRowModel { Type = opType };
            // An unknown type yields a model with an empty Parameters dictionary rather than an
            // error.
            foreach (var parameter in FindProgramOperationTypeOption(opType)?.Parameters ?? Array.Empty<(string, string, string)>())
            {
                model.Parameters[parameter.Name] = parameter.DefaultValue;
            }

            return model;
        }

        /// <summary>
        /// An unknown type is shown as its raw type string.
        /// </summary>
        private static string GetProgramOperationDisplayType(string type) => FindProgramOperationTypeOption(type)?.DisplayText ?? type;

        /// <summary>
        /// An unknown type counts as a step with no parameters, 4 bytes.
        /// </summary>
        private static int GetProgramOperationDefaultSize(string type) => FindProgramOperationTypeOption(type)?.DefaultSize ?? 4;

        /// <summary>
        /// Null when the row's Tag holds no step model; callers skip such rows.
        /// </summary>
        private static ProgramOperationRowModel? GetProgramOperationModel(DataGridViewRow row) => row.Tag as ProgramOperationRowModel;

        /// <summary>
        /// Copies the row's cell values in column order into a new array.
        /// </summary>
        private static object[] GetRowValues(DataGridViewRow row) => row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value).ToArray();

        /// <summary>
        /// Every cell is derived from the model; the size comes from the catalog, e.g. move_point
        /// has 2 parameters, so 4 + 4 × 2 = 12 bytes.
        /// </summary>
        private void UpdateProgramOperationRowFromModel(DataGridViewRow row, ProgramOperationRowModel model)
        {
            row.Cells[colProgramSeqLabel.Name].Value = model.Label;
            row.Cells[colProgramSeqType.Name].Value = GetProgramOperationDisplayType(model.Type);
            row.Cells[colProgramSeqSummary.Name].Value = BuildProgramOperationSummary(model);
            row.Cells[colProgramSeqSize.Name].Value = GetProgramOperationDefaultSize(model.Type).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same as the program row update, but writes no label cell.
        /// </summary>
        private void UpdateInstructionTestOperationRowFromModel(DataGridViewRow row, ProgramOperationRowModel model)
        {
            row.Cells[colInstructionTestSeqType.Name].Value = GetProgramOperationDisplayType(model.Type);
            row.Cells[colInstructionTestSeqSummary.Name].Value = BuildProgramOperationSummary(model);
            row.Cells[colInstructionTestSeqSize.Name].Value = GetProgramOperationDefaultSize(model.Type).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One line describing a step's parameters, e.g. "变量 0 &lt; 5 → 本行".
        /// </summary>
        private static string BuildProgramOperationSummary(ProgramOperationRowModel model)
        {
            // A missing parameter reads as an empty string, so a partly filled model still gets a
            // summary.
            string Param(string name) => model.Parameters.TryGetValue(name, out string? value) ? value : string.Empty;

            switch (model.Type)
            {
                case "move_point":
                    // The compensation part is left out when offset_id is the no-compensation
                    // text.
                    return Param("offset_id") == NoCompensationIdText
                        ? $"点 {Param("point")}"
                        : $"点 {Param("point")}，补偿 {Param("offset_id")}";
                case "arc":
                    // byte.TryParse leaves 0 on failure, so direction text that is non-numeric or
                    // over 255 is shown as direction 0.
                    byte.TryParse(Param("direction"), out byte direction);
                    return $"终点 {Param("end_point")}，圆心 {Param("center_point")}，{DecodeArcDirection(direction)}";
                case "set_output":
                    // A value that parses as a boolean is shown as CLOSE for true and OPEN for
                    // false; anything else is shown as typed.
                    string value = TryParseProgramBooleanValue(Param("value"), out bool close) ? (close ? "CLOSE" : "OPEN") : Param("value");
                    return $"{Param("output")} = {value}";
                case "jump_if_input":
                    return $"{Param("input")} = {GetJumpIfInputBooleanCompareValueDisplay(ProgramJumpIfManualValueText, Param("compare_value"))} → {Param("target")}";
                case "var_assign":
                    // As with direction, a mode that fails to parse is shown as mode 0.
                    byte.TryParse(Param("mode"), out byte mode);
                    return $"变量 {Param("variable")} {DecodeVarAssignMode(mode)} {Param("value")}";
                case "jump_if_var":
                    byte.TryParse(Param("condition"), out byte condition);
                    return $"变量 {Param("variable")} {DecodeProgramCondition(condition)} {Param("value")} → {Param("target")}";
                case "run_motor":
                    // Only the exact fixed-pulses text shows the pulse count; every other mode,
                    // empty included, is shown as continuous.
                    return Param("mode") == ProgramRunMotorModeFixedPulses
                        ? $"{Param("motor")} {ProgramRunMotorModeFixedPulsesText} {Param("speed_hz")}Hz {Param("pulses")}"
                        : $"{Param("motor")} {ProgramRunMotorModeContinuousText} {Param("speed_hz")}Hz";
                // Unknown types get an empty summary.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Lists a step's parameters; each param row's Tag is the step's model.
        /// </summary>
        private void AddProgramParamRowsForModel(ProgramOperationRowModel? model)
        {
            // A row inserted by a move has no model until its Tag is set again.
            if (model == null) return;

            // With no catalog entry the option is null and every row gets no description.
            ProgramOperationTypeOption? option = FindProgramOperationTypeOption(model.Type);
            foreach (KeyValuePair<string, string> parameter in model.Parameters)
            {
                // FirstOrDefault on a tuple list returns the default tuple when no name matches,
                // so its Description is null for a parameter absent from the catalog.
                string? description = option?.Parameters.FirstOrDefault(p => p.Name == parameter.Key).Description;
                // Cell order is name, value, description, matching the grid's columns.
                int rowIndex = dgvProgramParams.Rows.Add(parameter.Key, parameter.Value, description);
                // The Tag ties the row to this model so SyncProgramParamsFromGrid can tell these
                // rows from rows built for another step.
                dgvProgramParams.Rows[rowIndex].Tag = model;
            }
        }

        /// <summary>
        /// Writes the param grid's values into the step at _programParamSourceRowIndex and refreshes
        /// that row. After a move or delete the index can name another step: only param rows built
        /// from that step's model are written.
        /// </summary>
        private void SyncProgramParamsFromGrid()
        {
            // Does nothing when no step is shown (-1) or rows were removed below the stored index.
            if (_programParamSourceRowIndex < 0 || _programParamSourceRowIndex >= dgvProgramSequence.Rows.Count) return;
            DataGridViewRow row = dgvProgramSequence.Rows[_programParamSourceRowIndex];
            // A row without a model has nothing to write into.
            if (GetProgramOperationModel(row) is not ProgramOperationRowModel model) return;

            foreach (DataGridViewRow paramRow in dgvProgramParams.Rows)
            {
                // Skips rows built from another step's model, so stale values never land in the
                // wrong step.
                if (paramRow.Tag != model) continue;
                string name = paramRow.Cells[colProgramParamName.Name].Value?.ToString() ?? string.Empty;
                // An empty cell is stored as an empty string, not removed from the dictionary.
                model.Parameters[name] = paramRow.Cells[colProgramParamValue.Name].Value?.ToString() ?? string.Empty;
            }

            // Redraws the summary and size so the sequence grid reflects the edit at once.
            UpdateProgramOperationRowFromModel(row, model);
        }

        /// <summary>
        /// Replaces the test slot's saved steps with the instruction test grid's models in row
        /// order; rows without a model are dropped.
        /// </summary>
        private void SaveInstructionTestSlotFromGrid()
        {
            List<ProgramOperationRowModel> operations = _programSlotOperations[ProgramTestSlotIndex];
            // Cleared first so the list is replaced, not appended to.
            operations.Clear();
            operations.AddRange(dgvInstructionTestSequence.Rows.Cast<DataGridViewRow>().Select(GetProgramOperationModel).OfType<ProgramOperationRowModel>());
            UpdateProgramUsageMonitor();
        }

        /// <summary>
        /// Reads the point table from dgvProgramPoints; a cell that is not a whole number counts as 0.
        /// </summary>
        private void SaveProgramPointsFromUi()
        {
            // Rebuilt from scratch on each call, one four-value array per grid row.
            _programPoints.Clear();
            foreach (DataGridViewRow row in dgvProgramPoints.Rows)
            {
                // A cell that is empty, non-numeric or outside the int range becomes 0, e.g. cells
                // "10", "abc", empty and "-5" give {10, 0, 0, -5}.
                _programPoints.Add(new[] { colProgramPointX, colProgramPointY, colProgramPointZ, colProgramPointR }
                    .Select(column => int.TryParse(row.Cells[column.Name].Value?.ToString(), out int value) ? value : 0)
                    .ToArray());
            }
        }

        /// <summary>
        /// Lists each program slot in use (flash header plus its steps' sizes, against the slot limit)
        /// and the point table (16 bytes a point, against its limit), and shows the total.
        /// </summary>
        private void UpdateProgramUsageMonitor()
        {
            // The table is rebuilt on each call rather than updated row by row.
            dgvProgramUsage.Rows.Clear();
            int total = 0;
            void AddUsageRow(string name, int used, int max)
            {
                // The total sums every row added, the point table included.
                total += used;
                // Percent of the limit to one decimal, e.g. 120 bytes used of 1000 gives "12.0%".
                dgvProgramUsage.Rows.Add(name, used, max, (used * 100.0 / max).ToString("0.0", CultureInfo.InvariantCulture) + "%");
            }

            for (int slot = 0; slot < ProgramSlotCount; slot++)
            {
                // The active slot is read live from the grid, since its steps live there rather
                // than in _programSlotOperations.
                IEnumerable<ProgramOperationRowModel> operations = slot == _activeProgramIndex
                    ? dgvProgramSequence.Rows.Cast<DataGridViewRow>().Select(GetProgramOperationModel).OfType<ProgramOperationRowModel>()
                    : _programSlotOperations[slot];
                int[] sizes = operations.Select(operation => GetProgramOperationDefaultSize(operation.Type)).ToArray();
                // Slots with no steps get no row and add nothing to the total, header included.
                if (sizes.Length == 0) continue;
                // The slot's use is the flash header plus its steps' sizes, e.g. one move_point
                // (12) and one arc (16) give the header plus 28 bytes.
                AddUsageRow(slot == ProgramTestSlotIndex ? "测试程序" : "程序" + slot, ProgramOpFlashHeaderSize + sizes.Sum(), ProgramOpSlotMaxImageSize);
            }

            // The point table row is always added, even at 0 points; e.g. 3 points use 3 × 16 = 48
            // bytes.
            AddUsageRow("点位表", _programPoints.Count * ProgramPointImageSize, ProgramPointTableMaxImageSize);
            lblProgramUsageTotal.Text = $"合计：{total} 字节";
        }

        private void btnProgramAddSelectedOp_Click(object sender, EventArgs e) => AddSelectedProgramOperation();
        private void btnProgramSeqInsert_Click(object sender, EventArgs e) => InsertSelectedProgramOperationAbove();
        private void btnProgramSeqDelete_Click(object sender, EventArgs e) => DeleteSelectedProgramOperation();
        /// <summary>
        /// -1 moves the selected step up one row, 1 moves it down one row.
        /// </summary>
        private void btnProgramSeqUp_Click(object sender, EventArgs e) => MoveSelectedProgramOperation(-1);
        private void btnProgramSeqDown_Click(object sender, EventArgs e) => MoveSelectedProgramOperation(1);
        private void btnProgramPointAdd_Click(object sender, EventArgs e) => AddProgramPointRow();
        private void btnProgramPointInsert_Click(object sender, EventArgs e) => InsertProgramPointAbove();
        private void btnProgramPointDelete_Click(object sender, EventArgs e) => DeleteSelectedProgramPoint();
        private void btnInstructionTestInsert_Click(object sender, EventArgs e) => InsertSelectedInstructionTestOperationAbove();
        private void btnInstructionTestDelete_Click(object sender, EventArgs e) => DeleteSelectedInstructionTestOperation();
        private void btnInstructionTestUp_Click(object sender, EventArgs e) => MoveSelectedInstructionTestOperation(-1);
        private void btnInstructionTestDown_Click(object sender, EventArgs e) => MoveSelectedInstructionTestOperation(1);
        /// <summary>
        /// Each selection change rebuilds the parameter grid for the newly selected step.
        /// </summary>
        private void dgvProgramSequence_SelectionChanged(object sender, EventArgs e) => RefreshProgramParamGrid();
        /// <summary>
        /// Any structural change to the sequence grid recomputes usage, since step sizes depend on
        /// which steps are present.
        /// </summary>
        private void dgvProgramSequence_Changed(object sender, EventArgs e) => UpdateProgramUsageMonitor();

        private void dgvProgramParams_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // While the parameter grid is being filled in code, value changes are not written
            // back, so a half-built grid never overwrites the model.
            if (!_programParamGridRefreshing) SyncProgramParamsFromGrid();
        }

        private void dgvProgramPoints_Changed(object sender, EventArgs e)
        {
            // Changes made while the point grid is being loaded in code are ignored; the table is
            // saved once the user edits it.
            if (_programPointGridLoading) return;
            SaveProgramPointsFromUi();
            UpdateProgramUsageMonitor();
        }
    }
}
