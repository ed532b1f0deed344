/*
 * Holds the main window's constants and state, and its constructor. The constants cover command
 * timeouts, the byte layout of the heartbeat frame, error and runner status codes, I/O counts,
 * default motion, homing and pick parameters, and program-slot and flash-image limits. The
 * constructor builds the designer controls and creates the SerialPortManager. It wires the
 * manager's connect and disconnect events into one connection display, then shows the
 * no-connection state before any port is opened. Last, it fills the operation-type grid, keeping
 * each option object on its row, and refreshes the program usage view.
 */
using System.Buffers.Binary;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using SyneRex.Cheetah;
using OpenCvSharp;
using SyneRex.Grbl;
using SyneRex.Vision;
using SyneRex.Updates;

namespace SyneRex
{
    /// <summary>
    /// 主窗口。
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// The four timeouts rise in steps: a compound command gets 5 times a single command,
        /// homing gets 15 times, and reinitialization gets 60 times. Any change should keep this
        /// order, so that the longer operations never time out before a single command would.
        /// </summary>
        private const int CMD_TIMEOUT_MS = 2000;     // 单条命令超时
        private const int CMD_TIMEOUT_SET_CONFIG_MS = 10000;          // 复合命令超时
        private const int CMD_TIMEOUT_HOMING_MS = 30000;              // 回零总超时
        private const int CMD_TIMEOUT_SYSTEM_REINITIALIZE_MS = 120000;// 系统重新初始化超时

        /// <summary>
        /// One ROI offset send attempt plus the pause before the next attempt adds up to 1500 + 200
        /// = 1700 ms per round. A retry loop built on these values therefore spends about that long
        /// for each failed attempt.
        /// </summary>
        private const int ROI_OFFSET_SEND_TIMEOUT_MS = 1500;
        private const int ROI_OFFSET_RETRY_DELAY_MS = 200;

        /// <summary>
        /// Starts false when the form is created. As a plain bool field it gives no cross-thread
        /// visibility guarantee of its own.
        /// </summary>
        private bool _homeCommandInFlight = false;

        /// <summary>
        /// Run-all mode codes as sent in a byte. Single is 1 and continuous is 2, and neither uses
        /// 0.
        /// </summary>
        private const byte PROGRAM_RUN_ALL_MODE_SINGLE = 1;
        private const byte PROGRAM_RUN_ALL_MODE_CONTINUOUS = 2;

        /// <summary>
        /// The maximum wait is five times the quiet period (3000 / 600). That leaves room for
        /// several debounce windows before the wait gives up.
        /// </summary>
        private const int ROI_OFFSET_DEBOUNCE_MS = 600;    // 锁定后静默期(ms)
        private const int ROI_OFFSET_MAX_WAIT_MS = 3000;   // 最大等待(ms)

        /// <summary>
        /// The record type and total-count bytes are both fixed at 1.
        /// </summary>
        private const byte ROI_OFFSET_RECORD_TYPE = 1;
        private const byte ROI_OFFSET_RECORD_TOTAL_COUNT = 1;
        private const int ROI_OFFSET_SIGN_X = 1;
        private const int ROI_OFFSET_SIGN_Y = 1;

        /// <summary>
        /// The PCB region uses a fixed name. Material regions share the "MROI" prefix, so a
        /// material ROI name is this prefix followed by the rest of its name.
        /// </summary>
        private const string ROI_NAME_PCB = "PCBROI";
        private const string ROI_NAME_MATERIAL_PREFIX = "MROI";

        /// <summary>
        /// An ID of zero is reserved to mean that no ROI request is outstanding.
        /// </summary>
        private const int ROI_REQUEST_NONE_ID = 0;

        /// <summary>
        /// These int limits have the same numbers as the uint defaults DefaultAxisMaxX/Y/Z further
        /// down (31360, 31360, 10240). Editing one set without the other makes them differ.
        /// </summary>
        private const int AXIS_MAX_X = 31360;
        private const int AXIS_MAX_Y = 31360;
        private const int AXIS_MAX_Z = 10240;

        // ── 心跳帧偏移 ──
        private const int HEARTBEAT_AXIS_BYTES = 16;
        /// <summary>
        /// The current heartbeat layout uses 16 bytes for the axis block and the older layout uses
        /// 12. Code that reads an axis block has to know which layout the payload follows.
        /// </summary>
        private const int HEARTBEAT_AXIS_LEGACY_BYTES = 12;
        /// <summary>
        /// Two 8-byte I/O groups make up the 16-byte I/O block, and the older layout carried only
        /// one group of 8 bytes.
        /// </summary>
        private const int HEARTBEAT_IO_WORD_BYTES = 4;
        private const int HEARTBEAT_IO_GROUP_BYTES = 8;
        private const int HEARTBEAT_IO_BYTES = 16;
        private const int HEARTBEAT_IO_LEGACY_BYTES = 8;

        /// <summary>
        /// The offsets chain without gaps. Y status takes 8 bytes from 16, so X status starts at
        /// 24. X status ends at 32, where LCM info starts. LCM info is 2 bytes, so the task states
        /// start at 34.
        /// </summary>
        private const int HEARTBEAT_Y_STATUS_OFFSET = 16;  // Y 状态起始
        private const int HEARTBEAT_X_STATUS_OFFSET = 24;  // X 状态起始
        /// <summary>
        /// Besides the current offset of 32, LCM info can sit at 14 or 15 in older payloads. These
        /// two older positions are one byte apart.
        /// </summary>
        private const int HEARTBEAT_LCM_INFO_OFFSET = 32;
        private const int HEARTBEAT_LCM_INFO_LEGACY_OFFSET = 14;
        private const int HEARTBEAT_LCM_INFO_ALT_LEGACY_OFFSET = 15;
        private const int HEARTBEAT_LCM_INFO_BYTES = 2;
        /// <summary>
        /// With 11 one-byte task states starting at 34, the system error byte falls at 45. The
        /// older layout has 10 states, which puts the system error at 44. That is why
        /// HEARTBEAT_LEGACY_SYS_ERROR_OFFSET is one lower.
        /// </summary>
        private const int HEARTBEAT_PROGRAM_TASK_STATE_OFFSET = 34;
        /// <summary>
        /// The count of 11 equals ProgramSlotCount (ten system slots plus the test slot). The older
        /// count of 10 equals SystemProgramSlotCount.
        /// </summary>
        private const int HEARTBEAT_PROGRAM_TASK_STATE_COUNT = 11;
        private const int HEARTBEAT_LEGACY_PROGRAM_TASK_STATE_COUNT = 10;
        /// <summary>
        /// The system error byte at 45 is followed right away by the counter at 46. An 8-byte
        /// counter then ends at 54, where the row number begins.
        /// </summary>
        private const int HEARTBEAT_SYS_ERROR_OFFSET = 45;
        private const int HEARTBEAT_LEGACY_SYS_ERROR_OFFSET = 44;
        private const int HEARTBEAT_COUNTER_OFFSET = 46;            // 硬件计数器起始
        private const int HEARTBEAT_COUNTER_BYTES = 8;

        /// <summary>
        /// The 2-byte row number occupies bytes 54 and 55. The error summary starts much later, at
        /// 76, and its 9 bytes run up to offset 84.
        /// </summary>
        private const int HEARTBEAT_PROGRAM_TASK_ROW_OFFSET = 54;  // 执行中 LC 行号
        private const int HEARTBEAT_PROGRAM_TASK_ROW_BYTES = 2;    // 执行中 LC 行号 2 字节
        private const int HEARTBEAT_ERROR_SUMMARY_OFFSET = 76;
        private const int HEARTBEAT_ERROR_SUMMARY_BYTES = 9;
        /// <summary>
        /// Version number of the error protocol, kept as a single byte.
        /// </summary>
        private const byte ERROR_PROTOCOL_VERSION = 1;

        /// <summary>
        /// The error codes below are 16-bit values, and the high byte differs between groups
        /// (0x21xx, 0x22xx, 0x32xx, 0x51xx).
        /// </summary>
        private const ushort ERROR_CODE_CONDITION_TIMEOUT = 0x2101; // 条件等待超时
        private const ushort ERROR_CODE_PROGRAM_EXECUTION = 0x2201;
        /// <summary>
        /// 0xFFFF is the largest ushort. Using it as the "no row" marker leaves every row number
        /// from 0 to 65534 free for real rows.
        /// </summary>
        private const ushort HEARTBEAT_PROGRAM_TASK_ROW_NONE = 0xFFFF;

        /// <summary>
        /// Runner status codes from 2 to 6. No constant here is named for 0 or 1.
        /// </summary>
        private const byte PROGRAM_RUNNER_STATUS_RUNNING = 2;
        private const byte PROGRAM_RUNNER_STATUS_DONE = 3;
        private const byte PROGRAM_RUNNER_STATUS_ERROR = 4;
        private const byte PROGRAM_RUNNER_STATUS_HARD_STOPPED = 5;
        private const byte PROGRAM_RUNNER_STATUS_SOFT_STOPPED = 6;

        /// <summary>
        /// Per-axis record size in the home-precision monitor data. A reply covering n axes would
        /// take n × 10 bytes.
        /// </summary>
        private const int MONITOR_HOME_PRECISION_AXIS_BYTES = 10;

        /// <summary>
        /// Each task stack statistics item takes 5 bytes.
        /// </summary>
        private const int MONITOR_STACK_ITEM_BYTES = 5;

        private const int MonitorUartTaskCount = 5;

        /// <summary>
        /// 40 X inputs fit in 5 bytes and 24 Y outputs fit in 3 bytes. Both fit inside one 8-byte
        /// heartbeat I/O group.
        /// </summary>
        private const int X_IO_STATUS_COUNT = 40;
        private const int Y_IO_STATUS_COUNT = 24;
        /// <summary>
        /// Bit order used when the I/O status bytes are unpacked into individual inputs and
        /// outputs.
        /// </summary>
        private const bool IO_BIT_LSB_FIRST = true;
        // In/Out 选择：0=Close(置低)/1=Open(置高)/2=Switch(自动切换)
        private const byte IO_SWITCH_VALUE = 2;
        /// <summary>
        /// IO_SWITCH_TOGGLE and IO_SWITCH_VALUE both hold 2. A comparison against either one
        /// matches the same "switch" selection.
        /// </summary>
        private const byte IO_SWITCH_CLOSE = 0;
        private const byte IO_SWITCH_OPEN = 1;
        private const byte IO_SWITCH_TOGGLE = 2;
        /// <summary>
        /// Index 10 lies inside the 0–39 range of X inputs.
        /// </summary>
        private const int ROI_MATERIAL_SEND_REQUIRED_X_INDEX = 10;
        /// <summary>
        /// With a maximum index of 3, Y0 to Y3 are the four outputs covered by the read-only limit.
        /// </summary>
        private const int Y_READONLY_MAX_INDEX = 3;
        /// <summary>
        /// Index 18 is also the value of DefaultPickIoIndex. By default the vacuum output and the
        /// pick I/O are the same Y channel.
        /// </summary>
        private const int VACUUM_Y_IO_INDEX = 18;

        /// <summary>
        /// Local file names for persisted settings, which are resolved against the data directory
        /// kept in dataDir.
        /// </summary>
        private const string PixelPulseRatioFileName = "default_pixel_pulse_ratio.json";

        private const string DisplayNameFileName = "display.json";

        /// <summary>
        /// The project defaults now use config_default.json. The older project_default.json name is
        /// kept so that settings saved under the old name can still be found.
        /// </summary>
        private const string ProjectDefaultFileName = "config_default.json";
        private const string LegacyProjectDefaultFileName = "project_default.json";

        private const string PointMatrixFileName = "point_matrix.json";

        private const string UiSettingsFileName = "ui_settings.json";
        /// <summary>
        /// The UI text has two files: a base resource file and a separate custom file.
        /// </summary>
        private const string UiTextResourceFileName = "ui_text.json";
        private const string UiTextCustomFileName = "ui_text_custom.json";

        private const string AppFallbackVersion = "4.12";
        private const string AutomaticUpdateCheckStampFileName = "automatic-update-check.txt";

        /// <summary>
        /// There are 41 display-name slots for X, one more than the 40 X inputs counted by
        /// X_IO_STATUS_COUNT and PhysicalXInputCount. That extra slot accounts for X40.
        /// </summary>
        private const int DisplayXNameCount = 41;  // X0 ~ X40
        /// <summary>
        /// Eight motor names, one for each of the buttons M0 to M7.
        /// </summary>
        private const int DisplayMotorNameCount = 8;

        /// <summary>
        /// Stays false until an I/O snapshot has been taken from a heartbeat.
        /// </summary>
        private bool hasHeartbeatIoSnapshot;

        // ── 心跳标志位 ──
        private byte heartbeatLcmId;
        /// <summary>
        /// The latest LCM ID and LC state taken from the heartbeat. Both are single bytes.
        /// </summary>
        private byte heartbeatLcState;

        /// <summary>
        /// Two fields are kept: the current heartbeat system error and the last one that was
        /// prompted. Comparing them tells whether the current error has already been shown.
        /// </summary>
        private SysErrorCode heartbeatSysError;
        private SysErrorCode lastPromptedHeartbeatSysError;

        /// <summary>
        /// As a ushort, the error sequence runs from 0 to 65535.
        /// </summary>
        private ushort _heartbeatErrorSequence;
        private byte _heartbeatErrorCount;
        private ushort _heartbeatPrimaryErrorCode;
        private byte _heartbeatPrimaryErrorSeverity;
        /// <summary>
        /// The error protocol flag and the fetch and dialog flags all start false. The fetch and
        /// dialog flags track whether an error fetch or error dialog is already running.
        /// </summary>
        private bool _errorProtocolAvailable;
        private bool _errorFetchInProgress = false;
        private bool _errorDialogShowing = false;
        /// <summary>
        /// Counter values and the length of the last heartbeat payload. The length is what tells
        /// the current frame layout apart from the older one, since the field offsets differ
        /// between them.
        /// </summary>
        private int heartbeatCountFrom;
        private int heartbeatTotalCount;
        private int lastHeartbeatPayloadLength;

        /// <summary>
        /// The UI starts in Simplified, and the loading flag below marks when the language combo
        /// box is being filled rather than changed by the user.
        /// </summary>
        private UiLanguage _uiLanguage = UiLanguage.Simplified;

        private bool _uiLanguageSelectionLoading;

        private bool _displayNameSelectionLoading = false;

        /// <summary>
        /// Startup progress ranges: program loading begins at 30 percent, slot loading at 35
        /// percent, and the program stage ends at 95 percent. The slot stage therefore spans 60
        /// percentage points.
        /// </summary>
        private StartupLoadProgressForm _startupLoadProgressForm;
        private bool _startupMcuLoadStarted = false;
        private bool _startupMcuLoadInProgress = false;
        private string _pendingStartupLocalLoadMessage;
        private string _lastMachinePortName;
        private const int StartupLoadProgramProgressStart = 30;
        private const int StartupLoadSlotProgressStart = 35;
        private const int StartupLoadProgramProgressEnd = 95;

        /// <summary>
        /// Index into the 16 calibration picture boxes pbCalib01 to pbCalib16. It starts at 0.
        /// </summary>
        private int calibIdx = 0;

        /// <summary>
        /// Directory that the local JSON file names above are joined to.
        /// </summary>
        private string dataDir;

        /// <summary>
        /// Center of the latest selected CV result, in whole pixels.
        /// </summary>
        private int latestSelectedCvCenterX;
        private int latestSelectedCvCenterY;

        /// <summary>
        /// The latest ROI rectangle as x, y, width and height, together with its cropped image.
        /// </summary>
        private int latestRx, latestRy, latestRw, latestRh;
        /// <summary>
        /// In OpenCvSharp, Mat is IDisposable. Code that replaces this reference is responsible for
        /// releasing the old image's native memory.
        /// </summary>
        private Mat latestRoiMat;

        // ── 串口 ──
        private SerialPortManager serial;
        /// <summary>
        /// More 16-bit error codes follow. Custom codes start at 0x8000 and there are 32 of them,
        /// so the custom range runs from 0x8000 to 0x801F inclusive.
        /// </summary>
        private const ushort ERROR_CODE_MOTION_LIMIT = 0x3201;
        private const ushort ERROR_CODE_COUNTER_FLASH = 0x5102;
        private const ushort ERROR_CODE_CUSTOM_FIRST = 0x8000;
        private const int ERROR_CODE_CUSTOM_COUNT = 32;

        /// <summary>
        /// Program variables are numbered 0 to 19. The motion mode uses 19, the last one. The
        /// system count uses 255, the byte maximum, so it can never clash with an ordinary variable
        /// index.
        /// </summary>
        private const int ProgramVariableCount = 20;
        private const byte ProgramMotionModeVariableIndex = 19;
        private const byte ProgramSystemCountVariableIndex = 255;
        private const string ProgramSystemCountVariableText = "system_count";
        /// <summary>
        /// A point index variable is marked by the top bit, and its index is taken from the low
        /// byte. For example, 0x8000_0005 has the flag set, and 0x8000_0005 &amp; 0xFF gives 5.
        /// </summary>
        private const uint ProgramPointIndexVariableFlag = 0x8000_0000u;
        private const uint ProgramPointIndexVariableMask = 0xFFu;
        /// <summary>
        /// Eight offset IDs. The "no compensation" text is uint.MaxValue written in decimal, so it
        /// parses back to the largest uint and not to a real ID.
        /// </summary>
        private const uint OffsetIdCount = 8;
        private const string NoCompensationIdText = "4294967295";

        // ── 像素 / 脉冲换算 ──
        private System.Windows.Forms.GroupBox ratioGroupBox;
        /// <summary>
        /// Input boxes for a pixel count and a pulse count, plus the label showing the
        /// pulses-per-pixel ratio derived from them.
        /// </summary>
        private System.Windows.Forms.TextBox txtRatioPixels;
        private System.Windows.Forms.TextBox txtRatioPulses;
        private System.Windows.Forms.Label lblPulsePerPixelValue;

        /// <summary>
        /// Flags for the program tab that mark when the UI, the parameter grid or the parameter
        /// text is being filled or changed by code.
        /// </summary>
        private bool _programUiLoading;
        private bool _programParamGridRefreshing;
        private bool _programParamTextSanitizing;

        // ── 电机速度默认值 ──
        private const uint DefaultMotorStartRateHz = 400u;
        /// <summary>
        /// The default end rate is 80 times the start rate (32000 / 400). The per-axis maximum
        /// rates below use the same 32000 Hz.
        /// </summary>
        private const uint DefaultMotorEndRateHz = 32000u;
        private const uint DefaultMotorAccelerationStepsPerS2 = 320000u;
        /// <summary>
        /// The default pause deceleration of 960000 is above the minimum of 500000. Any new default
        /// should stay at or above that minimum.
        /// </summary>
        private const uint DefaultPauseDecelerationStepsPerS2 = 960000u;
        private const uint MinimumPauseDecelerationStepsPerS2 = 500000u;
        private const uint DefaultArcAccelerationStepsPerS2 = 100000u;
        private const uint DefaultArcMaxRateHz = 10000u;
        private const uint DefaultAxisMaxRateX = 32000u;
        private const uint DefaultAxisMaxRateY = 32000u;
        private const uint DefaultAxisMaxRateZ = 32000u;
        private const uint DefaultAxisMaxRateR = 32000u;
        /// <summary>
        /// Default pulse equivalent in nanometers per pulse.
        /// </summary>
        private const uint DefaultPulseEquivalentNm = 9375u;
        /// <summary>
        /// The R angle pulse equivalent is stored multiplied by 1000. With the scale of 1000 below,
        /// 17778 stands for 17.778.
        /// </summary>
        private const uint DefaultRAnglePulseEquivalentX1000 = 17778u;
        private const double RAnglePulseEquivalentScale = 1000d;

        // ── 物理系统按钮 ──
        private const uint SystemButtonInputUnused = uint.MaxValue;
        /// <summary>
        /// Inputs are numbered 0 to 39. The unused marker is uint.MaxValue, which lies outside that
        /// range, so a button with no input cannot look like X0.
        /// </summary>
        private const uint PhysicalXInputCount = 40u;
        /// <summary>
        /// Button types: 0 is momentary, 1 is hold and 2 is reset count.
        /// </summary>
        private const uint PhysicalButtonTypeMomentary = 0u;
        private const uint PhysicalButtonTypeHold = 1u;
        private const uint PhysicalButtonTypeResetCount = 2u;
        /// <summary>
        /// There are 16 physical system buttons, sent as 2 chunks of 8. The input and type combo
        /// boxes declared below also come to 16 pairs.
        /// </summary>
        private const int PhysicalSystemButtonCount = 16;
        private const int PhysicalSystemButtonChunkCount = 2;
        private const int PhysicalSystemButtonsPerChunk = 8;

        // ── 回零默认值 ──
        private const uint DefaultHomeSearchRateHz = 4000u;
        /// <summary>
        /// The homing speeds halve at each stage: search at 4000, backoff at 2000 and latch at
        /// 1000. Reset uses the same rate as search.
        /// </summary>
        private const uint DefaultHomeBackoffRateHz = 2000u;
        private const uint DefaultHomeLatchRateHz = 1000u;
        private const uint DefaultResetRateHz = 4000u;
        /// <summary>
        /// By default the init position is enabled at (0,0,0,0) for X, Y, Z and R, and the run-end
        /// position is disabled, also at zeros.
        /// </summary>
        private const bool DefaultHomeInitEnabled = true;
        private const int DefaultHomeInitX = 0;
        private const int DefaultHomeInitY = 0;
        private const int DefaultHomeInitZ = 0;
        private const int DefaultHomeInitR = 0;
        private const bool DefaultRunEndEnabled = false;
        private const int DefaultRunEndX = 0;
        private const int DefaultRunEndY = 0;
        private const int DefaultRunEndZ = 0;
        private const int DefaultRunEndR = 0;
        /// <summary>
        /// These defaults have the same numbers as AXIS_MAX_X/Y/Z. R defaults to 0 and has no
        /// AXIS_MAX counterpart.
        /// </summary>
        private const uint DefaultAxisMaxX = 31360u;
        private const uint DefaultAxisMaxY = 31360u;
        private const uint DefaultAxisMaxZ = 10240u;
        private const uint DefaultAxisMaxR = 0u;
        private const bool DefaultVisionEnabled = false;
        private const bool DefaultCncInterpolationEnabled = false;
        private const bool DefaultRAxisEnabled = false;
        private const bool DefaultRAxisLimitEnabled = false;
        private const bool DefaultAutoMultiAxisResetAfterSystemReset = false;
        /// <summary>
        /// By default protocol traffic goes over the TTL port and trace output goes over the CH340
        /// port.
        /// </summary>
        private const MtgmCommPort DefaultProtocolPort = MtgmCommPort.Ttl;
        private const MtgmCommPort DefaultTracePort = MtgmCommPort.Ch340;

        // ── 椭圆限制 ──
        private const uint MinEllipseMinorRadiusSteps = 10u;
        /// <summary>
        /// Limits for the ellipse. The minor radius must be at least 10 steps, and with a ratio of
        /// at most 10, a minor radius of 10 allows a major radius of up to 100. No radius may
        /// exceed 1,000,000 steps.
        /// </summary>
        private const uint MaxEllipseAxisRatio = 10u;
        private const uint MaxEllipseRadiusSteps = 1000000u;

        // ── 精度测试默认值 ──
        private const string DefaultTestPrecisionAxis = "X";
        /// <summary>
        /// The precision test defaults to 10,000 pulses on the X axis. It repeats 10 times by
        /// default, and at most 100 times.
        /// </summary>
        private const uint DefaultTestPrecisionPulseCount = 10000u;
        private const ushort DefaultTestPrecisionCount = 10;
        private const ushort MaxTestPrecisionCount = 100;

        // ── 取放默认值 ──
        private const uint DefaultPickSafeZ = 0u;
        /// <summary>
        /// The pick I/O defaults to index 18, which is the same as VACUUM_Y_IO_INDEX, with delays
        /// of 100 ms for both opening and closing.
        /// </summary>
        private const uint DefaultPickIoIndex = 18u;
        private const uint DefaultPickIoOpenDelayMs = 100u;
        private const uint DefaultPickIoCloseDelayMs = 100u;

        // ── 程序槽位与指令 ──
        private const int SystemProgramSlotCount = 10;
        /// <summary>
        /// The system slots are indices 0 to 9 and the test slot is index 10, so there are 11 in
        /// all. This matches rbProgram0–9 plus rbProgramTest and the slot labels 0–10.
        /// </summary>
        private const int ProgramTestSlotIndex = 10;
        private const int ProgramSlotCount = 11;
        /// <summary>
        /// Action codes for debugging global variables: 0 is read, 1 is write and 2 is clear. They
        /// match the read, write and clear buttons.
        /// </summary>
        private const byte GlobalVariableDebugReadAction = 0;
        private const byte GlobalVariableDebugWriteAction = 1;
        private const byte GlobalVariableDebugClearAction = 2;
        /// <summary>
        /// A jump target of "本行" (this row) is shown as text. For an input-conditioned jump, the
        /// current row is encoded as uint.MaxValue.
        /// </summary>
        private const string ProgramJumpTargetCurrentRowText = "本行";
        private const uint ProgramJumpIfInputCurrentRowTarget = uint.MaxValue;
        private const uint ProgramOpFlashMagic = 0x4D54474Fu;
        private const ushort ProgramOpFlashVersion = 1;
        /// <summary>
        /// The flash image header is 20 bytes long, and the version is 1.
        /// </summary>
        private const ushort ProgramOpFlashHeaderSize = 20;
        /// <summary>
        /// A slot image is at most 2048 bytes and a point table image at most 4096 bytes.
        /// </summary>
        private const int ProgramOpSlotMaxImageSize = 2048;
        private const int ProgramPointTableMaxImageSize = 4096;
        /// <summary>
        /// Chunks hold up to 71 bytes, and read chunks up to 64. A full 2048-byte slot image takes
        /// 29 chunks of 71 (28 × 71 = 1988, leaving 60), or exactly 32 read chunks of 64.
        /// </summary>
        private const int ProgramOpChunkDataMaxLen = 71;
        private const int ProgramOpReadChunkDataMaxLen = 64;
        /// <summary>
        /// The maximum run speed of 12000 Hz is half the 24000 Hz pulse base frequency. The default
        /// rate of 4000 Hz is one sixth of that base frequency.
        /// </summary>
        private const uint ProgramRunMotorMaxSpeedHz = 12000u;
        /// <summary>
        /// False and true are the value indices 60 and 61. The Y output index base of 64 comes
        /// after them.
        /// </summary>
        private const byte ProgramValueFalseIndex = 60;
        private const byte ProgramValueTrueIndex = 61;
        private const byte ProgramYOutputIndexBase = 64;
        /// <summary>
        /// Compare sources: 5 is a literal value, and 6 and 7 are a Y state closed or open.
        /// </summary>
        private const byte ProgramCompareSourceValueIndex = 5;
        private const byte ProgramCompareSourceYStateClose = 6;
        private const byte ProgramCompareSourceYStateOpen = 7;
        /// <summary>
        /// Each run-motor mode has a stored key and a separate Chinese display text. Code that maps
        /// between them has to keep each key paired with its own text.
        /// </summary>
        private const string ProgramRunMotorModeContinuous = "continuous";
        private const string ProgramRunMotorModeFixedPulses = "fixed_pulses";
        private const string ProgramRunMotorModeContinuousText = "连续模式";
        private const string ProgramRunMotorModeFixedPulsesText = "固定脉冲模式";
        /// <summary>
        /// Text tokens for closed and open states of X inputs and Y outputs.
        /// </summary>
        private const string ProgramXStateCloseText = "XSTATE_CLOSE";
        private const string ProgramXStateOpenText = "XSTATE_OPEN";
        private const string ProgramYStateCloseText = "YSTATE_CLOSE";
        private const string ProgramYStateOpenText = "YSTATE_OPEN";
        private const string ProgramJumpIfManualValueText = "手动输入";
        private const uint MotorDefaultRateHz = 4000u;
        private const uint MotorPulseBaseFrequencyHz = 24000u;

        /// <summary>
        /// Starts at 0, which is the first system slot.
        /// </summary>
        private int _activeProgramIndex;
        private System.Windows.Forms.CheckBox _checkBoxFollowProgramExecution;
        private bool _programSlotSwitching;
        private bool _programTransferBusy;
        /// <summary>
        /// Flags for program transfer and run state, and for the grids being filled by code.
        /// </summary>
        private bool _programEmergencyResetLatched;
        private bool _programRequiresSystemReset;
        private bool _programPointGridLoading;
        private bool _instructionTestGridLoading;
        private bool _captureTaskStackBaseline;
        /// <summary>
        /// Vision on or off, plus a nullable snapshot of the motion system config. A null snapshot
        /// means none has been stored.
        /// </summary>
        private bool _visionEnabled;
        private MotionSystemConfigModel? _savedMotionSystemConfig;
        private bool _motionSystemUiLoading;
        /// <summary>
        /// These underscore-prefixed boxes and grids are separate fields from the designer's
        /// groupBoxGeneralMotorSettings, groupBoxMultiAxisAuxMotorSettings and
        /// groupBoxMultiAxisHomingSettings. Changes must target the intended one.
        /// </summary>
        private System.Windows.Forms.GroupBox _groupBoxGeneralMotorSettings;
        private System.Windows.Forms.GroupBox _groupBoxMultiAxisAuxMotorSettings;
        private System.Windows.Forms.DataGridView _generalMotorSettingsGrid;
        private System.Windows.Forms.DataGridView _multiAxisAuxMotorSettingsGrid;
        private System.Windows.Forms.GroupBox _groupBoxMultiAxisHomingSettings;

        /// <summary>
        /// The operation panel form, the update check result, and a flag showing a manual update is
        /// in progress.
        /// </summary>
        private OperationPanelForm _operationPanelForm;
        private UpdateCheckResult _availableUpdate;
        private bool _manualUpdateInProgress;

        // ── 界面控件 ──
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Controls created by the designer. Their layout and properties are set in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabpageCalib;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.StatusStrip statusStripMain;
        private System.Windows.Forms.ToolStripStatusLabel tsLblStatus;
        private System.Windows.Forms.ToolStripStatusLabel tsLblTestPrecisionResult;
        private System.Windows.Forms.ToolStripStatusLabel tsLblMachineConn;
        private System.Windows.Forms.ToolStripStatusLabel tsLblHeartbeat;
        private System.Windows.Forms.ToolStripStatusLabel tsLblLcState;
        private System.Windows.Forms.TabPage tabpageMonitor;
        private System.Windows.Forms.TabPage tabSysConfig;
        private System.Windows.Forms.TextBox txtCalibSize;
        private System.Windows.Forms.TextBox txtCalibRows;
        private System.Windows.Forms.Label lblPickCount;
        private System.Windows.Forms.TextBox txtCalibCols;
        private System.Windows.Forms.SplitContainer splitContainer6;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// There are 16 calibration picture boxes, pbCalib01 to pbCalib16. calibIdx indexes into
        /// them.
        /// </summary>
        private System.Windows.Forms.PictureBox pbCalib11;
        private System.Windows.Forms.PictureBox pbCalib01;
        private System.Windows.Forms.PictureBox pbCalib02;
        private System.Windows.Forms.PictureBox pbCalib03;
        private System.Windows.Forms.PictureBox pbCalib04;
        private System.Windows.Forms.PictureBox pbCalib05;
        private System.Windows.Forms.PictureBox pbCalib06;
        private System.Windows.Forms.PictureBox pbCalib07;
        private System.Windows.Forms.PictureBox pbCalib08;
        private System.Windows.Forms.PictureBox pbCalib09;
        private System.Windows.Forms.PictureBox pbCalib10;
        private System.Windows.Forms.PictureBox pbCalib12;
        private System.Windows.Forms.PictureBox pbCalib13;
        private System.Windows.Forms.PictureBox pbCalib14;
        private System.Windows.Forms.PictureBox pbCalib15;
        private System.Windows.Forms.PictureBox pbCalib16;
        private System.Windows.Forms.Button btnCalibClear;
        private System.Windows.Forms.Button btnCalibGrab;
        private System.Windows.Forms.Button btnCalibRun;
        private System.Windows.Forms.TabPage tabpageVision;
        private System.Windows.Forms.SplitContainer splitContainerVision;
        private System.Windows.Forms.SplitContainer splitContainer9;
        private System.Windows.Forms.TabPage MotorAcc;
        private System.Windows.Forms.SplitContainer splitContainer10;
        private System.Windows.Forms.SplitContainer splitContainer11;
        private System.Windows.Forms.SplitContainer splitContainer12;
        private VisionControl UserVisionControl;
        private System.Windows.Forms.SplitContainer splitContainer13;
        private System.Windows.Forms.Button btnClearMatrixToZero;
        private System.Windows.Forms.TabControl tabCalAffine;
        private System.Windows.Forms.TabPage tabpageV2W;
        private System.Windows.Forms.Label lblTestV2W;
        private System.Windows.Forms.Label lblMatrixV2W;
        private System.Windows.Forms.TabPage tabpageV2M;
        private System.Windows.Forms.Label lblTestV2M;
        private System.Windows.Forms.Button btnTestMatrixV2M;
        private System.Windows.Forms.Button btnCalMatrixV2M;
        private System.Windows.Forms.Label lblMatrixV2M;
        private System.Windows.Forms.TabPage tabpageW2M;
        private System.Windows.Forms.Label lblTestW2M;
        private System.Windows.Forms.Button btnTestMatrixW2M;
        private System.Windows.Forms.Button btnCalMatrixW2M;
        private System.Windows.Forms.Label lblMatrixW2M;
        private System.Windows.Forms.Button btnTestMatrix;
        private System.Windows.Forms.Button btnSaveAffineToFile;
        private System.Windows.Forms.Button btnCalAffineMatrix;
        private System.Windows.Forms.Button btnAddMxy;
        private System.Windows.Forms.Button btnAddVxy;
        private System.Windows.Forms.Button btnLoadAffineFromFile;
        private System.Windows.Forms.DataGridView dgvMatrixPoints;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button btnLoadRoiFromFile;
        private System.Windows.Forms.Button btnDeleteRoi;
        private System.Windows.Forms.Button btnSaveRoiToFile;
        private System.Windows.Forms.Button btnAddRoi;
        private Jog jogVision;
        private System.Windows.Forms.PropertyGrid pgRoiRule;
        private System.Windows.Forms.Button btnEvaluateRoi;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        /// <summary>
        /// The X input checkboxes X0 to X31. X32 to X39 are declared further down, which makes 40
        /// in total to match X_IO_STATUS_COUNT.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxX0;
        private System.Windows.Forms.CheckBox checkBoxX31;
        private System.Windows.Forms.CheckBox checkBoxX30;
        private System.Windows.Forms.CheckBox checkBoxX29;
        private System.Windows.Forms.CheckBox checkBoxX28;
        private System.Windows.Forms.CheckBox checkBoxX27;
        private System.Windows.Forms.CheckBox checkBoxX26;
        private System.Windows.Forms.CheckBox checkBoxX25;
        private System.Windows.Forms.CheckBox checkBoxX24;
        private System.Windows.Forms.CheckBox checkBoxX23;
        private System.Windows.Forms.CheckBox checkBoxX22;
        private System.Windows.Forms.CheckBox checkBoxX21;
        private System.Windows.Forms.CheckBox checkBoxX20;
        private System.Windows.Forms.CheckBox checkBoxX19;
        private System.Windows.Forms.CheckBox checkBoxX18;
        private System.Windows.Forms.CheckBox checkBoxX17;
        private System.Windows.Forms.CheckBox checkBoxX16;
        private System.Windows.Forms.CheckBox checkBoxX15;
        private System.Windows.Forms.CheckBox checkBoxX14;
        private System.Windows.Forms.CheckBox checkBoxX13;
        private System.Windows.Forms.CheckBox checkBoxX12;
        private System.Windows.Forms.CheckBox checkBoxX11;
        private System.Windows.Forms.CheckBox checkBoxX10;
        private System.Windows.Forms.CheckBox checkBoxX9;
        private System.Windows.Forms.CheckBox checkBoxX8;
        private System.Windows.Forms.CheckBox checkBoxX7;
        private System.Windows.Forms.CheckBox checkBoxX6;
        private System.Windows.Forms.CheckBox checkBoxX5;
        private System.Windows.Forms.CheckBox checkBoxX4;
        private System.Windows.Forms.CheckBox checkBoxX3;
        private System.Windows.Forms.CheckBox checkBoxX2;
        private System.Windows.Forms.CheckBox checkBoxX1;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        /// <summary>
        /// The Y output buttons Y0 to Y23, 24 in total to match Y_IO_STATUS_COUNT.
        /// </summary>
        private System.Windows.Forms.Button buttonY23;
        private System.Windows.Forms.Button buttonY22;
        private System.Windows.Forms.Button buttonY21;
        private System.Windows.Forms.Button buttonY20;
        private System.Windows.Forms.Button buttonY19;
        private System.Windows.Forms.Button buttonY18;
        private System.Windows.Forms.Button buttonY17;
        private System.Windows.Forms.Button buttonY16;
        private System.Windows.Forms.Button buttonY15;
        private System.Windows.Forms.Button buttonY14;
        private System.Windows.Forms.Button buttonY13;
        private System.Windows.Forms.Button buttonY12;
        private System.Windows.Forms.Button buttonY11;
        private System.Windows.Forms.Button buttonY10;
        private System.Windows.Forms.Button buttonY9;
        private System.Windows.Forms.Button buttonY8;
        private System.Windows.Forms.Button buttonY7;
        private System.Windows.Forms.Button buttonY6;
        private System.Windows.Forms.Button buttonY5;
        private System.Windows.Forms.Button buttonY4;
        private System.Windows.Forms.Button buttonY3;
        private System.Windows.Forms.Button buttonY2;
        private System.Windows.Forms.Button buttonY1;
        private System.Windows.Forms.Button buttonY0;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        /// <summary>
        /// The eight motor buttons M0 to M7, matching DisplayMotorNameCount.
        /// </summary>
        private System.Windows.Forms.Button buttonM7;
        private System.Windows.Forms.Button buttonM6;
        private System.Windows.Forms.Button buttonM5;
        private System.Windows.Forms.Button buttonM4;
        private System.Windows.Forms.Button buttonM3;
        private System.Windows.Forms.Button buttonM2;
        private System.Windows.Forms.Button buttonM1;
        private System.Windows.Forms.Button buttonM0;
        private System.Windows.Forms.DataGridView dgvRoi;
        private System.Windows.Forms.Button btnRunToSelectedRoi;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.GroupBox groupBox14;
        private System.Windows.Forms.NumericUpDown npdNumOfSAccTable;
        private System.Windows.Forms.TextBox txtSAccStartFreq;
        private System.Windows.Forms.TextBox txtSAccMaxAcc;
        private System.Windows.Forms.TextBox txtSAccTargetFreq;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtSAccJ;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.DataGridView dgvSAccTable;
        private System.Windows.Forms.Button btnGenSAccTable;
        private System.Windows.Forms.Button btnLoadSAccTableFromFile;
        private System.Windows.Forms.Button btnSaveSAccTableToFile;
        private System.Windows.Forms.DataGridView dgvCAccTable;
        private System.Windows.Forms.GroupBox groupBox15;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.TextBox txtCAccFirstFreq;
        private System.Windows.Forms.TextBox txtCAccMaxS;
        private System.Windows.Forms.TextBox txtCAccTargetFreq;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.RadioButton rdCAccNumOfTable;
        private System.Windows.Forms.RadioButton rdCAcc;
        private System.Windows.Forms.Button btnCopySAccArray;
        private System.Windows.Forms.Button btnCopyCAccArray;
        private System.Windows.Forms.Button btnLoadCAccTableFromFile;
        private System.Windows.Forms.Button btnSaveCAccTableToFile;
        private System.Windows.Forms.Button btnGenCAccTable;
        private System.Windows.Forms.GroupBox groupBox17;
        private System.Windows.Forms.GroupBox groupBox16;
        private System.Windows.Forms.GroupBox groupBox18;
        private System.Windows.Forms.RadioButton rdbtnUseCAccTable;
        private System.Windows.Forms.RadioButton rdbtnUseSAccTable;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// Combo boxes for picking the protocol and trace ports. Their defaults are
        /// DefaultProtocolPort and DefaultTracePort.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxCommPorts;
        private System.Windows.Forms.ComboBox comboTracePort;
        private System.Windows.Forms.ComboBox comboProtocolPort;
        private System.Windows.Forms.Label lblTracePort;
        private System.Windows.Forms.Label lblProtocolPort;
        private System.Windows.Forms.ComboBox comboUiLanguage;
        private System.Windows.Forms.Label lblUiLanguage;
        private System.Windows.Forms.GroupBox groupDisplayNames;
        private System.Windows.Forms.TreeView treeDisplayNames;
        private System.Windows.Forms.Label lblSelectedDisplayKeyCaption;
        private System.Windows.Forms.Label lblSelectedDisplayKey;
        private System.Windows.Forms.Label lblSelectedDisplayName;
        private System.Windows.Forms.TextBox txtSelectedDisplayName;
        private System.Windows.Forms.Button btnReloadDisplayNames;
        private System.Windows.Forms.Button btnSaveDisplayNames;
        private System.Windows.Forms.Button btnReadMotorSpeedConfig;
        private System.Windows.Forms.Button btnSaveMotorSpeedConfig;
        private System.Windows.Forms.Button btnLoadMotorSpeedConfigFromFile;
        private System.Windows.Forms.CheckBox checkBoxVisionEnabled;
        private System.Windows.Forms.GroupBox groupBoxSystemMode;
        private System.Windows.Forms.Button btnSwitchSystemMode;
        private System.Windows.Forms.RadioButton radioButtonGeneralMode;
        private System.Windows.Forms.RadioButton radioButtonMultiAxisInterpolationMode;
        private System.Windows.Forms.TabControl tabControlSystemModeSettings;
        private System.Windows.Forms.TabPage tabPageCommonSettings;
        private System.Windows.Forms.TabPage tabPageGeneralModeSettings;
        private System.Windows.Forms.TabPage tabPageMultiAxisModeSettings;
        private System.Windows.Forms.GroupBox groupBoxGeneralMotorSettings;
        private System.Windows.Forms.GroupBox groupBoxMultiAxisAuxMotorSettings;
        private System.Windows.Forms.GroupBox groupBoxInterpolationParameters;
        private System.Windows.Forms.GroupBox groupBoxMultiAxisHomingSettings;
        private System.Windows.Forms.GroupBox groupBoxSystemButtons;
        /// <summary>
        /// Each physical system button has a caption button, an input combo box and a type combo
        /// box.
        /// </summary>
        private System.Windows.Forms.Button lblPhysicalRunResumeButton;
        private System.Windows.Forms.ComboBox comboPhysicalRunResumeInput;
        private System.Windows.Forms.ComboBox comboPhysicalRunResumeBtnType;
        private System.Windows.Forms.Button lblPhysicalHardStopButton;
        private System.Windows.Forms.ComboBox comboPhysicalHardStopInput;
        private System.Windows.Forms.ComboBox comboPhysicalHardStopBtnType;
        private System.Windows.Forms.Button lblPhysicalSoftStopButton;
        private System.Windows.Forms.ComboBox comboPhysicalSoftStopInput;
        private System.Windows.Forms.ComboBox comboPhysicalSoftStopBtnType;
        private System.Windows.Forms.Button lblPhysicalHardPauseButton;
        private System.Windows.Forms.ComboBox comboPhysicalHardPauseInput;
        private System.Windows.Forms.ComboBox comboPhysicalHardPauseBtnType;
        private System.Windows.Forms.Button lblPhysicalSoftPauseButton;
        private System.Windows.Forms.ComboBox comboPhysicalSoftPauseInput;
        private System.Windows.Forms.ComboBox comboPhysicalSoftPauseBtnType;
        private System.Windows.Forms.Button lblPhysicalResumeButton;
        private System.Windows.Forms.ComboBox comboPhysicalResumeInput;
        private System.Windows.Forms.ComboBox comboPhysicalResumeBtnType;
        private System.Windows.Forms.Button lblPhysicalSystemResetButton;
        private System.Windows.Forms.ComboBox comboPhysicalSystemResetInput;
        private System.Windows.Forms.ComboBox comboPhysicalSystemResetBtnType;
        private System.Windows.Forms.Button lblPhysicalRunSoftPauseResumeButton;
        private System.Windows.Forms.ComboBox comboPhysicalRunSoftPauseResumeInput;
        private System.Windows.Forms.ComboBox comboPhysicalRunSoftPauseResumeBtnType;
        private System.Windows.Forms.Button lblPhysicalRunPauseResumeButton;
        private System.Windows.Forms.ComboBox comboPhysicalRunPauseResumeInput;
        private System.Windows.Forms.ComboBox comboPhysicalRunPauseResumeBtnType;
        private System.Windows.Forms.Button lblPhysicalHardStopResetButton;
        private System.Windows.Forms.ComboBox comboPhysicalHardStopResetInput;
        private System.Windows.Forms.ComboBox comboPhysicalHardStopResetBtnType;
        private System.Windows.Forms.Button lblPhysicalHardPauseResumeButton;
        private System.Windows.Forms.ComboBox comboPhysicalHardPauseResumeInput;
        private System.Windows.Forms.ComboBox comboPhysicalHardPauseResumeBtnType;
        private System.Windows.Forms.Button lblPhysicalMultiAxisResetButton;
        private System.Windows.Forms.ComboBox comboPhysicalMultiAxisResetInput;
        private System.Windows.Forms.ComboBox comboPhysicalMultiAxisResetBtnType;
        private System.Windows.Forms.Button lblPhysicalSystemInitializeButton;
        private System.Windows.Forms.ComboBox comboPhysicalSystemInitializeInput;
        private System.Windows.Forms.ComboBox comboPhysicalSystemInitializeBtnType;
        private System.Windows.Forms.Button lblPhysicalHardStopInitializeButton;
        private System.Windows.Forms.ComboBox comboPhysicalHardStopInitializeInput;
        private System.Windows.Forms.ComboBox comboPhysicalHardStopInitializeBtnType;
        private System.Windows.Forms.Button btnSaveMotorSpeedConfigToFile;
        private System.Windows.Forms.CheckBox checkBoxRAxisEnabled;
        private System.Windows.Forms.CheckBox checkBoxRAxisLimitEnabled;
        private System.Windows.Forms.CheckBox checkBoxAutoMultiAxisResetAfterSystemReset;
        private System.Windows.Forms.Label lblVisionEnabled;
        private System.Windows.Forms.TextBox txtAxisMaxZ;
        private System.Windows.Forms.TextBox txtAxisMaxY;
        private System.Windows.Forms.TextBox txtAxisMaxX;
        private System.Windows.Forms.TextBox txtAxisMaxR;
        private System.Windows.Forms.Label lblAxisMax;
        private System.Windows.Forms.TextBox txtHomeLatchSpeed;
        private System.Windows.Forms.TextBox txtHomeBackoffSpeed;
        private System.Windows.Forms.Label lblHomeLatchSpeed;
        private System.Windows.Forms.Label lblHomeBackoffSpeed;
        private System.Windows.Forms.TextBox txtRunEndZ;
        private System.Windows.Forms.TextBox txtRunEndY;
        private System.Windows.Forms.TextBox txtRunEndX;
        private System.Windows.Forms.TextBox txtRunEndR;
        private System.Windows.Forms.CheckBox checkBoxRunEndEnabled;
        private System.Windows.Forms.Label lblRunEndPos;
        private System.Windows.Forms.TextBox txtHomeInitZ;
        private System.Windows.Forms.TextBox txtHomeInitY;
        private System.Windows.Forms.TextBox txtHomeInitX;
        private System.Windows.Forms.TextBox txtHomeInitR;
        private System.Windows.Forms.CheckBox checkBoxHomeInitEnabled;
        private System.Windows.Forms.Label lblHomeInitPos;
        private System.Windows.Forms.TextBox txtHomeSpeed;
        private System.Windows.Forms.Label lblHomeSpeed;
        private System.Windows.Forms.TextBox txtResetSpeed;
        private System.Windows.Forms.Label lblResetSpeed;
        private System.Windows.Forms.TextBox txtArcAcceleration;
        private System.Windows.Forms.Label lblArcAcceleration;
        private System.Windows.Forms.TextBox txtPulseEquivalentNm;
        private System.Windows.Forms.Label lblPulseEquivalent;
        private System.Windows.Forms.TextBox txtRAnglePulseEquivalent;
        private System.Windows.Forms.Label lblRAnglePulseEquivalent;
        private System.Windows.Forms.TextBox txtPauseDeceleration;
        private System.Windows.Forms.Label lblPauseDeceleration;
        private System.Windows.Forms.TextBox txtArcMaxSpeed;
        private System.Windows.Forms.Label lblArcMaxSpeed;
        private System.Windows.Forms.Label lblMotorAcceleration;
        private System.Windows.Forms.Label lblMotorEndRate;
        private System.Windows.Forms.Label lblMotorStartRate;
        private System.Windows.Forms.TextBox txtMotorAcceleration;
        private System.Windows.Forms.TextBox txtMotorEndRate;
        private System.Windows.Forms.TextBox txtMotorStartRate;
        /// <summary>
        /// The remaining X input checkboxes, X32 to X39.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxX32;
        private System.Windows.Forms.CheckBox checkBoxX33;
        private System.Windows.Forms.CheckBox checkBoxX34;
        private System.Windows.Forms.CheckBox checkBoxX35;
        private System.Windows.Forms.CheckBox checkBoxX36;
        private System.Windows.Forms.CheckBox checkBoxX37;
        private System.Windows.Forms.CheckBox checkBoxX38;
        private System.Windows.Forms.CheckBox checkBoxX39;
        private System.Windows.Forms.TabPage tabpageProgram;
        private System.Windows.Forms.GroupBox groupBoxProgramTypes;
        private System.Windows.Forms.Button btnProgramAddSelectedOp;
        private System.Windows.Forms.DataGridView dgvProgramTypes;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramTypeCommand;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramTypeDescription;
        private System.Windows.Forms.GroupBox groupBoxProgramSequence;
        private System.Windows.Forms.Button btnProgramSeqDown;
        private System.Windows.Forms.Button btnProgramSeqUp;
        private System.Windows.Forms.Button btnProgramSeqInsert;
        private System.Windows.Forms.Button btnProgramSeqDelete;
        private System.Windows.Forms.DataGridView dgvProgramSequence;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramSeqIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramSeqType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramSeqLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramSeqSummary;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramSeqSize;
        private System.Windows.Forms.GroupBox groupBoxProgramParams;
        private System.Windows.Forms.DataGridView dgvProgramParams;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramParamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramParamValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramParamDescription;
        private System.Windows.Forms.GroupBox groupBoxProgramPoints;
        private System.Windows.Forms.Button btnProgramPointDownloadToMcu;
        private System.Windows.Forms.Button btnProgramPointReadFromMcu;
        private System.Windows.Forms.Button btnProgramPointLoadFromLocal;
        private System.Windows.Forms.Button btnProgramPointSelectAll;
        private System.Windows.Forms.Button btnProgramPointDelete;
        private System.Windows.Forms.Button btnProgramPointInsert;
        private System.Windows.Forms.Button btnProgramPointAdd;
        private System.Windows.Forms.DataGridView dgvProgramPoints;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramPointLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramPointIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramPointX;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramPointY;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramPointZ;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProgramPointR;
        private System.Windows.Forms.Button btnProgramDownloadToMcu;
        private System.Windows.Forms.Button btnProgramReadFromMcu;
        private System.Windows.Forms.Button btnProgramReadAllFromMcu;
        private System.Windows.Forms.Button btnProgramSaveToFile;
        private System.Windows.Forms.Button btnProgramLoadFromFile;
        private System.Windows.Forms.Button btnProgramSaveSlotToLocal;
        private System.Windows.Forms.Button btnProgramLoadSlotFromLocal;
        private System.Windows.Forms.GroupBox groupBoxProgramJog;
        private Jog jogProgram;
        private System.Windows.Forms.GroupBox groupBoxProgramPointMatrix;
        private System.Windows.Forms.NumericUpDown nudProgramPointCount;
        private System.Windows.Forms.TextBox txtProgramPointStartX;
        private System.Windows.Forms.TextBox txtProgramPointStartY;
        private System.Windows.Forms.Button btnProgramGeneratePointMatrix;
        private System.Windows.Forms.TextBox txtProgramPointEndX;
        private System.Windows.Forms.Label lblProgramPointStartY;
        private System.Windows.Forms.Label lblProgramPointCount;
        private System.Windows.Forms.Label lblProgramPointEndX;
        private System.Windows.Forms.Label lblProgramPointStartX;
        private System.Windows.Forms.TextBox txtProgramPointEndY;
        private System.Windows.Forms.Label lblProgramPointEndY;
        private System.Windows.Forms.GroupBox groupBoxProgramPointActions;
        private System.Windows.Forms.Button btnProgramMoveToSelectedPoint;
        private System.Windows.Forms.Button btnProgramRunReset;
        private System.Windows.Forms.Button btnProgramRunStop;
        private System.Windows.Forms.Button btnProgramRunPause;
        private System.Windows.Forms.Button btnProgramRunHardStop;
        private System.Windows.Forms.Button btnProgramRunSoftPause;
        private System.Windows.Forms.Button btnProgramRunSingle;
        private System.Windows.Forms.Button btnProgramSetCurrentPoint;
        private System.Windows.Forms.GroupBox groupBoxProgramOffsets;
        private System.Windows.Forms.TextBox txtProgramOffsetZ;
        private System.Windows.Forms.Label lblProgramOffsetZ;
        private System.Windows.Forms.TextBox txtProgramOffsetR;
        private System.Windows.Forms.Label lblProgramOffsetR;
        private System.Windows.Forms.Button btnProgramApplyOffsetMinus;
        private System.Windows.Forms.TextBox txtProgramOffsetY;
        private System.Windows.Forms.TextBox txtProgramOffsetX;
        private System.Windows.Forms.Label lblProgramOffsetX;
        private System.Windows.Forms.Label lblProgramOffsetY;
        private System.Windows.Forms.Button btnProgramApplyOffsetPlus;
        private System.Windows.Forms.Button btnProgramRunSingleStep;
        private System.Windows.Forms.Button btnSystemStart;
        private System.Windows.Forms.Button btnSystemHardStop;
        private System.Windows.Forms.Button btnSystemSoftStop;
        private System.Windows.Forms.Button btnSystemHardPause;
        private System.Windows.Forms.Button btnSystemSoftPause;
        private System.Windows.Forms.Button btnSystemSoftReset;
        private System.Windows.Forms.GroupBox groupBoxSelectProgram;
        /// <summary>
        /// Slot selectors: rbProgram0 to rbProgram9 for the system slots and rbProgramTest for slot
        /// 10.
        /// </summary>
        private System.Windows.Forms.RadioButton rbProgram0;
        private System.Windows.Forms.RadioButton rbProgramTest;
        private System.Windows.Forms.RadioButton rbProgram9;
        private System.Windows.Forms.RadioButton rbProgram3;
        private System.Windows.Forms.RadioButton rbProgram2;
        private System.Windows.Forms.RadioButton rbProgram7;
        private System.Windows.Forms.RadioButton rbProgram8;
        private System.Windows.Forms.RadioButton rbProgram6;
        private System.Windows.Forms.RadioButton rbProgram5;
        private System.Windows.Forms.RadioButton rbProgram4;
        private System.Windows.Forms.RadioButton rbProgram1;
        /// <summary>
        /// A name label and a status label for each of the 11 slots, indexed 0 to 10.
        /// </summary>
        private System.Windows.Forms.Label lblProgramSlotName0;
        private System.Windows.Forms.Label lblProgramSlotStatus0;
        private System.Windows.Forms.Label lblProgramSlotName1;
        private System.Windows.Forms.Label lblProgramSlotStatus1;
        private System.Windows.Forms.Label lblProgramSlotName2;
        private System.Windows.Forms.Label lblProgramSlotStatus2;
        private System.Windows.Forms.Label lblProgramSlotName3;
        private System.Windows.Forms.Label lblProgramSlotStatus3;
        private System.Windows.Forms.Label lblProgramSlotName4;
        private System.Windows.Forms.Label lblProgramSlotStatus4;
        private System.Windows.Forms.Label lblProgramSlotName5;
        private System.Windows.Forms.Label lblProgramSlotStatus5;
        private System.Windows.Forms.Label lblProgramSlotName6;
        private System.Windows.Forms.Label lblProgramSlotStatus6;
        private System.Windows.Forms.Label lblProgramSlotName7;
        private System.Windows.Forms.Label lblProgramSlotStatus7;
        private System.Windows.Forms.Label lblProgramSlotName8;
        private System.Windows.Forms.Label lblProgramSlotStatus8;
        private System.Windows.Forms.Label lblProgramSlotName9;
        private System.Windows.Forms.Label lblProgramSlotStatus9;
        private System.Windows.Forms.Label lblProgramSlotName10;
        private System.Windows.Forms.Label lblProgramSlotStatus10;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnTaskPageMultiAxisReset;
        private System.Windows.Forms.Button btnTaskPageSystemReset;
        private System.Windows.Forms.Button btnOpenOperationPanel;
        private System.Windows.Forms.GroupBox groupBoxProgramUsage;
        private System.Windows.Forms.Button btnProgramUsageStatFromMcu;
        private System.Windows.Forms.Button btnClearSystemMonitorStats;
        private System.Windows.Forms.DataGridView dgvProgramUsage;
        private System.Windows.Forms.Label lblProgramUsageTotal;
        private System.Windows.Forms.GroupBox groupBoxInstructionTest;
        private System.Windows.Forms.Button btnInstructionTestDelete;
        private System.Windows.Forms.Button btnInstructionTestInsert;
        private System.Windows.Forms.Button btnInstructionTestUp;
        private System.Windows.Forms.Button btnInstructionTestDown;
        private System.Windows.Forms.Button btnInstructionTestRead;
        private System.Windows.Forms.Button btnInstructionTestDownload;
        private System.Windows.Forms.Button btnInstructionTestLoadLocal;
        private System.Windows.Forms.Button btnInstructionTestSaveLocal;
        private System.Windows.Forms.GroupBox groupBoxInstructionTestRun;
        private System.Windows.Forms.Button btnInstructionTestRun;
        private System.Windows.Forms.Button btnInstructionTestStep;
        private System.Windows.Forms.Button btnInstructionTestPause;
        private System.Windows.Forms.Button btnInstructionTestResume;
        private System.Windows.Forms.Button btnInstructionTestStop;
        private System.Windows.Forms.Label lblInstructionTestStatus;
        private System.Windows.Forms.DataGridView dgvInstructionTestSequence;
        private System.Windows.Forms.DataGridViewTextBoxColumn colInstructionTestSeqIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn colInstructionTestSeqType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colInstructionTestSeqSummary;
        private System.Windows.Forms.DataGridViewTextBoxColumn colInstructionTestSeqSize;
        private System.Windows.Forms.GroupBox groupBoxTaskStackStats;
        private System.Windows.Forms.DataGridView dgvTaskStackStats;
        private System.Windows.Forms.GroupBox groupBoxPulseIsrStats;
        private System.Windows.Forms.DataGridView dgvPulseIsrStats;
        private System.Windows.Forms.GroupBox groupBoxGlobalVariables;
        private System.Windows.Forms.DataGridView dgvGlobalVariables;
        private System.Windows.Forms.Button btnGlobalVariablesRead;
        private System.Windows.Forms.Button btnGlobalVariableWrite;
        private System.Windows.Forms.Button btnGlobalVariablesClear;
        private System.Windows.Forms.Button lblPhysicalRunButton;
        private System.Windows.Forms.ComboBox comboPhysicalRunInput;
        private System.Windows.Forms.ComboBox comboRunBtnType;
        private System.Windows.Forms.ComboBox comboPhysicalSingleRunBtnType;
        private System.Windows.Forms.Button lblPhysicalSingleRunButton;
        private System.Windows.Forms.ComboBox comboPhysicalSingleRunInput;

        /// <summary>
        /// Sets up the form and its serial link without opening a port.
        /// </summary>
        public MainForm()
        {
            // Runs first so that every designer control exists before the grid and status display
            // below use it.
            InitializeComponent();
            // A single SerialPortManager is created for the form, and the connection events are
            // attached to it.
            serial = new SerialPortManager();
            // The connect event passes its argument straight to ShowMachineConnectionLater as a
            // method group.
            serial.OnConnected += ShowMachineConnectionLater;
            // The disconnect event passes null, which is the same value the initial display below
            // uses for the state with no connection.
            serial.OnDisconnected += () => ShowMachineConnectionLater(null);
            // Shows the state with no connection right away, so the status bar is correct before
            // the user opens any port.
            ShowMachineConnection(null);
            // Adds one row to the operation-type grid for each option, in the order
            // ProgramOperationTypeOptions returns them.
            foreach (ProgramOperationTypeOption option in ProgramOperationTypeOptions)
            {
                // Rows.Add returns the index of the new row, and that index is used to reach the
                // row for its Tag.
                int rowIndex = dgvProgramTypes.Rows.Add(option.Type, option.Description);
                // Stores the whole option object on the row, so a selected row can be mapped back
                // to its option through Tag instead of by parsing the two shown cells.
                dgvProgramTypes.Rows[rowIndex].Tag = option;
            }

            // Runs last, once all controls and grids are set up, so the program usage monitor
            // starts in a filled state.
            UpdateProgramUsageMonitor();
        }
    }
}
