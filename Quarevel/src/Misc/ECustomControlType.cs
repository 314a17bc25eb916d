/*
 * Names every skin a custom control can take as integers grouped by tens: plain and borderless
 * kinds from 0, group boxes and frames from 10, panels, plates and borders from 30, buttons from
 * 60, push and sized buttons from 80, undo and redo at 100, and disclosure kinds at 110. Code that
 * stores, compares or switches on a kind sees only the number, never the spelling used.
 */
namespace Quarevel.Misc
{
    /// <summary>
    /// Skin kind of a custom control: picks the artwork a control slices from ZaltaNix.ControlImages. The parts spell some kinds several ways; the spellings of one kind share its value.
    /// </summary>
    public enum ECustomControlType
    {
        /// <summary>
        /// These five names share 0, so a switch can carry only one case label for them.
        /// Enum.ToString on the value may return any of the five, while Enum.Parse gives 0 for
        /// every one of these spellings.
        /// </summary>
        Default = 0, DEFAULT = Default, eDefault = Default, Normal = Default, Generic = Default,
        None = 1, NoBorder = 2, NoBorderLow = 3, NoShadow = 4, Flat = 5,
        GroupBox = 10, GroupBoxWorkflow = 11, GroupBoxMainTools = 12, GroupBoxTutorial = 13, GroupBoxNew = 14,
        GroupBoxSettings = 15, GroupBoxSettingsClosed = 16, GroupBoxSettingsSingle = 17, GroupBoxPreview = 18,
        /// <summary>
        /// No member has a value from 23 to 29. Enum.IsDefined is false for those numbers, and
        /// ToString prints them as bare digits.
        /// </summary>
        GroupBoxHelp = 19, GroupBoxLightingAdjustments = 20, WindowFrame = 21, ProfessionalColorTable = 22,
        Panel = 30, rctPanel = Panel, eRoundedPanel = Panel, PanelDarkBackground = 31, DarkPanel = PanelDarkBackground, rctPanelDarker = PanelDarkBackground,
        PanelLightBackground = 32, rctPanelHelp = 33, InfoPanel = 34, WhiteBoardPanel = 35, Plate = 36, BackPlate = 37, BackMainPart = 38,
        BackgroundControlBorder = 39, KControlExteriorBorder = 40, Frame = 41, TableTransparent = 42, LassoAdjustmentPanel = 43,
        BrushToolHelpBox = 44, BrushToolHelpBoxDarkTheme = 45, WindowPartHighlightLight = 46, WindowDarkPartHighlight = 47,
        HorizontalSeparator = 48, StaticLabel = 49, cctWindowsForm = 50, Dialog = 51, VistaControl = 52, OtherControl = 53,
        Button = 60, rctButton = Button, ButtonNormal = Button, ButtonDefault = 61, DefaultButton = ButtonDefault,
        ButtonLight = 62, LIGHT = ButtonLight, ButtonDark = 63, DarkThemeStandardButton = ButtonDark, ButtonDarkBlue = 64, ButtonDarkGray = 65,
        ButtonGreen = 66, ButtonPurple = 67, Button30px = 68, ButtonCancel = 69, CancelButton = ButtonCancel, KButton_CancelGray = 70,
        KButton_OK = 71, ApplyButton = 72, ActionButton = 73, Icon = 74, Close = 75, Commands = 76, CustomActive = 77,
        PushButtonBlue = 80, BUTTON_BLUE_PUSH = PushButtonBlue, PushButtonRed = 81, PushButtonBlack = 82, BUTTON_GREY_PUSH = 83,
        SelectePushButton = 84, ThirdColorButton = 85, PrimaryButtonOnLightDialog = 86, ePrimaryButton = PrimaryButtonOnLightDialog,
        SecondaryButtonOnLightDialog = 87, MediumButton = 88, MediumButtonBottom = 89, SimpleMedium = 90, SimpleMediumDefault = 91,
        MenuButton = 92, MenuDropButton = 93, Skyline_Button = 94, NonExpandableCloseButton = 95, NonExpandableSubmitButton = 96,
        Undo = 100, KUndo = Undo, UndoButton = Undo, Redo = 101, KRedo = Redo,
        Disclosure = 110, Skyline_Disclosure = 111, BrushToolDisclosure = 112, ExpandableSectionInGroupBox = 113,
    }
}
