/*
 * Exercises the program editor of MainForm through its controls alone: the helpers find controls
 * by Name, select by setting a grid's CurrentCell, press buttons with PerformClick and write cell
 * values, then read grid columns back as strings. xUnit builds a new instance, and with it a new
 * form, for each test, so no test sees another test's steps or points. The assembly attribute
 * makes every test class in the assembly run one after another instead of in parallel.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyneRex.Tests;

/// <summary>
/// Drives the program editor through MainForm as it is built: controls found by Name, buttons
/// clicked, cells edited. The form is shown but never run, so the controller is not contacted.
/// </summary>
public sealed class MainFormTests : IDisposable
{
    private readonly MainForm form = new MainForm();

    public MainFormTests()
    {
        form.Show();
    }

    public void Dispose() => form.Dispose();

    [Fact]
    public void StepsAreAddedInsertedMovedAndDeletedWithRenumbering()
    {
        AddStep("move_point");
        AddStep("arc");
        // The insert goes above the selected step, the arc.
        SelectType("set_output");
        Click("btnProgramSeqInsert");
        Assert.Equal(new[] { "移动到点", "输出", "圆弧" }, Column("dgvProgramSequence", "colProgramSeqType"));

        // Moving up carries the selection with the step, so the delete below removes the output
        // step that was just moved, not the step now in its old row.
        Click("btnProgramSeqUp");
        Assert.Equal(new[] { "输出", "移动到点", "圆弧" }, Column("dgvProgramSequence", "colProgramSeqType"));
        Click("btnProgramSeqDelete");
        Assert.Equal(new[] { "移动到点", "圆弧" }, Column("dgvProgramSequence", "colProgramSeqType"));
        Assert.Equal(new[] { "0", "1" }, Column("dgvProgramSequence", "colProgramSeqIndex"));
        // Index is renumbered from 0 after each change, while the size column keeps each step's
        // own byte count: 12 for the point move and 16 for the arc.
        Assert.Equal(new[] { "12", "16" }, Column("dgvProgramSequence", "colProgramSeqSize"));
    }

    [Fact]
    public void ParamEditChangesOnlyThatStepsSummary()
    {
        AddStep("var_assign");
        AddStep("jump_if_var");
        // Selecting the first step, the assignment, puts its parameters in the param grid, and
        // SetParam then edits that grid's rows by name.
        Select("dgvProgramSequence", 0);
        SetParam("mode", "1");
        SetParam("value", "7");
        Assert.Equal("变量 0 + 7", Column("dgvProgramSequence", "colProgramSeqSummary")[0]);

        // After the move the param grid's old row index names the other step, which must keep its values.
        Click("btnProgramSeqDown");
        Assert.Equal(new[] { "变量 0 = 0 → 本行", "变量 0 + 7" }, Column("dgvProgramSequence", "colProgramSeqSummary"));
        // Row 2 of the param grid still holds the assignment's value 7, because the selection
        // followed the assignment down.
        Assert.Equal("7", Cell("dgvProgramParams", 2, "colProgramParamValue"));

        Select("dgvProgramSequence", 0);
        SetParam("condition", "3");
        // Only the jump's summary follows the new condition.
        Assert.Equal("变量 0 <= 0 → 本行", Column("dgvProgramSequence", "colProgramSeqSummary")[0]);

        // Deleting the shown step leaves the param grid's old row index on a step that followed it.
        AddStep("var_assign");
        Select("dgvProgramSequence", 0);
        Click("btnProgramSeqDelete");
        // The step left second is the assignment added after the jump, and it shows its own
        // default summary rather than the deleted jump's values.
        Assert.Equal(new[] { "变量 0 + 7", "变量 0 = 0" }, Column("dgvProgramSequence", "colProgramSeqSummary"));
    }

    /// <summary>
    /// Each case adds one output step and writes the text straight into its value parameter. The
    /// known words ignore case and surrounding spaces, 1 reads as CLOSE, and an unknown text is
    /// shown as written.
    /// </summary>
    [Theory]
    [InlineData("XSTATE_CLOSE", "Y18 = CLOSE")]
    [InlineData(" open ", "Y18 = OPEN")]
    [InlineData("1", "Y18 = CLOSE")]
    [InlineData("ystate_open", "Y18 = ystate_open")]
    public void OutputValueTextsReadAsBooleans(string text, string summary)
    {
        AddStep("set_output");
        SetParam("value", text);
        Assert.Equal(summary, Column("dgvProgramSequence", "colProgramSeqSummary")[0]);
    }

    [Fact]
    public void TestSlotInsertMoveDeleteIsSaved()
    {
        // With an empty test sequence the move goes first, and the second insert lands above it,
        // which puts run_motor at index 0.
        SelectType("move_point");
        Click("btnInstructionTestInsert");
        SelectType("run_motor");
        Click("btnInstructionTestInsert");
        Assert.Equal(new[] { "运行电机", "移动到点" }, Column("dgvInstructionTestSequence", "colInstructionTestSeqType"));

        Click("btnInstructionTestDown");
        Assert.Equal(new[] { "移动到点", "运行电机" }, Column("dgvInstructionTestSequence", "colInstructionTestSeqType"));
        Assert.Equal(new[] { "0", "1" }, Column("dgvInstructionTestSequence", "colInstructionTestSeqIndex"));
        // Both test steps use 52 bytes and the one left after the delete uses 32, so the removed
        // motor step, which moved down with the selection, counted 20.
        Assert.Equal(new[] { "测试程序", "52" }, UsageRow(0).Take(2));

        Click("btnInstructionTestDelete");
        Assert.Equal(new[] { "移动到点" }, Column("dgvInstructionTestSequence", "colInstructionTestSeqType"));
        Assert.Equal(new[] { "测试程序", "32" }, UsageRow(0).Take(2));
    }

    [Fact]
    public void PointsAreAddedInsertedAndDeletedSeveralAtOnce()
    {
        // The three points start at X 0, and the third gets X 300 so the insert and the delete can
        // be traced by it.
        Click("btnProgramPointAdd");
        Click("btnProgramPointAdd");
        Click("btnProgramPointAdd");
        Grid("dgvProgramPoints").Rows[2].Cells["colProgramPointX"].Value = "300";
        Select("dgvProgramPoints", 1);
        // The insert goes above selected row 1, which pushes the 300 point to index 3.
        Click("btnProgramPointInsert");
        Assert.Equal(new[] { "0", "1", "2", "3" }, Column("dgvProgramPoints", "colProgramPointIndex"));
        Assert.Equal(new[] { "0", "0", "0", "300" }, Column("dgvProgramPoints", "colProgramPointX"));

        DataGridView points = Grid("dgvProgramPoints");
        points.ClearSelection();
        points.Rows[0].Selected = true;
        points.Rows[2].Selected = true;
        // With rows 0 and 2 selected, one delete removes both and keeps the former rows 1 and 3,
        // which renumber to 0 and 1.
        Click("btnProgramPointDelete");
        Assert.Equal(new[] { "0", "1" }, Column("dgvProgramPoints", "colProgramPointIndex"));
        Assert.Equal(new[] { "0", "300" }, Column("dgvProgramPoints", "colProgramPointX"));
        // Each point counts 16 bytes in the point table, so two points give 32.
        Assert.Equal(new[] { "点位表", "32" }, UsageRow(0).Take(2));
    }

    [Fact]
    public void UsageCountsHeaderStepsAndPoints()
    {
        AddStep("move_point");
        AddStep("run_motor");
        Click("btnProgramPointAdd");

        // Program 0 totals 52 and falls to 32 after the delete. Because move_point is 12 bytes,
        // the removed step must be the last added, run_motor, at 20 bytes, and the other 20 belong
        // to the program itself. The total label adds the point table's 16 to reach 68.
        Assert.Equal(new[] { "程序0", "52", "2048" }, UsageRow(0).Take(3));
        Assert.Equal(new[] { "点位表", "16", "4096" }, UsageRow(1).Take(3));
        Assert.Equal("合计：68 字节", Find<Label>("lblProgramUsageTotal").Text);

        Click("btnProgramSeqDelete");
        Assert.Equal(new[] { "程序0", "32" }, UsageRow(0).Take(2));
    }

    private void AddStep(string type)
    {
        SelectType(type);
        Click("btnProgramAddSelectedOp");
    }

    private void SelectType(string type)
    {
        DataGridView types = Grid("dgvProgramTypes");
        // Single throws unless exactly one row of the type list carries this command name, and
        // setting CurrentCell makes that row the type that the add and insert buttons then use.
        types.CurrentCell = types.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells["colProgramTypeCommand"].Value == type).Cells[0];
    }

    /// <summary>
    /// Any cell of the row would do, because moving CurrentCell is what changes the selected row.
    /// </summary>
    private void Select(string grid, int row) => Grid(grid).CurrentCell = Grid(grid).Rows[row].Cells[2];

    private void SetParam(string name, string value)
    {
        // Parameters are found by the name column, so the test does not depend on their order, and
        // Single fails on a missing or repeated name.
        DataGridViewRow row = Grid("dgvProgramParams").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["colProgramParamName"].Value == name);
        row.Cells["colProgramParamValue"].Value = value;
    }

    private void Click(string button) => Find<Button>(button).PerformClick();

    /// <summary>
    /// Empty cells read as the empty string, so every grid row yields one entry.
    /// </summary>
    private string[] Column(string grid, string column) =>
        Grid(grid).Rows.Cast<DataGridViewRow>().Select(row => row.Cells[column].Value?.ToString() ?? string.Empty).ToArray();

    private string? Cell(string grid, int row, string column) => Grid(grid).Rows[row].Cells[column].Value?.ToString();

    private string[] UsageRow(int row) =>
        Grid("dgvProgramUsage").Rows[row].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value?.ToString() ?? string.Empty).ToArray();

    private DataGridView Grid(string name) => Find<DataGridView>(name);

    /// <summary>
    /// Controls.Find with true also searches nested containers, and Single fails the test if the
    /// name is missing or repeated.
    /// </summary>
    private T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true).Single();
}
