/*
 * Serves every image and the app icon that IResTable exposes by returning the matching entry from
 * the generated resource classes, with no logic beyond that lookup. Most entries come in normal,
 * hover and down triples, one image per pointer state of a single control. ResMgr creates one
 * instance of this table and shares it. Only AboutLogo and AppIcon are virtual, so a derived table
 * can change the branding while inheriting every other image.
 */
using System.Drawing;
using Zenvitor.WatermarkRemover.Properties;
using Zenvitor.WatermarkRemover.Resource;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// ResMgr chooses this table when DpiHelper.Scaled is false and App.IsVelreDex is false. Each
    /// property is an expression body, so the resource getter runs on every read and nothing is
    /// cached here.
    /// </summary>
    class NormalCustomResTable : IResTable
    {
        #region Image

        /// <summary>
        /// Names of the form X, XDown and XHover give the plain, pressed and pointer-over variants
        /// of one control. Keep all three in step when replacing an image.
        /// </summary>
        public Image ImageView => ResourceWMR.imageView;

        public Image ImageViewDown => ResourceWMR.imageViewDown;

        public Image ImageViewHover => ResourceWMR.imageViewHover;

        public Image VideoView => ResourceWMR.videoView;

        public Image VideoViewDown => ResourceWMR.videoViewDown;

        public Image VideoViewHover => ResourceWMR.videoViewHover;

        public Image Drag => ResourceWMR.drag;

        public Image DragDown => ResourceWMR.dragDown;

        public Image DragHover => ResourceWMR.dragHover;

        public Image AddImage => ResourceWMR.addImage;

        public Image CheckWaterMark => ResourceWMR.checkWaterMark;

        public Image SaveConvert => ResourceWMR.saveConvert;

        public Image NextStep => ResourceWMR.nextStep;

        public Image Increase => ResourceWMR.increase;

        public Image IncreaseDown => ResourceWMR.increaseDown;

        public Image IncreaseHover => ResourceWMR.increaseHover;

        public Image AddVideo => ResourceWMR.addVideo;

        public Image VideoCheckWaterMark => ResourceWMR.videoCheckWaterMark;

        public Image VideoSaveConvert => ResourceWMR.VideoSaveConvert;

        public Image Garbage => ResourceWMR.garbage;

        public Image GarbageDown => ResourceWMR.garbageDown;

        public Image GarbageHover => ResourceWMR.garbageHover;

        public Image Left => ResourceWMR.left;

        public Image LeftDown => ResourceWMR.leftDown;

        public Image LeftHover => ResourceWMR.leftHover;

        public Image Right => ResourceWMR.right;

        public Image RightDown => ResourceWMR.rightDown;

        public Image RightHover => ResourceWMR.rightHover;

        public Image SegmenttoWatermark => ResourceWMR.segmenttowatermark;

        public Image SegmenttoWatermarkDown => ResourceWMR.segmenttowatermarkDown;

        public Image SegmenttoWatermarkHover => ResourceWMR.segmenttowatermarkHover;

        public Image TheWatermark => ResourceWMR.thewatermark;

        public Image TheWatermarkDown => ResourceWMR.thewatermarkDown;

        public Image TheWatermarkHover => ResourceWMR.thewatermarkHover;

        /// <summary>
        /// Check has only normal and down variants; no hover image is supplied for it.
        /// </summary>
        public Image Check => ResourceWMR.check;

        public Image CheckDown => ResourceWMR.checkDown;

        public Image Delete => ResourceWMR.delete;

        public Image DeleteDown => ResourceWMR.deleteDown;

        public Image DeleteHover => ResourceWMR.deleteHover;

        /// <summary>
        /// These buttons use the Normal/Hover/Down suffix style and map to snake_case resource
        /// names. MessageNormal reads the unsuffixed message entry.
        /// </summary>
        public Image OpenFolderNormal => ResourceWMR.btn_openfolder_normal;

        public Image OpenFolderHover => ResourceWMR.btn_openfolder_hover;

        public Image OpenFolderDown => ResourceWMR.btn_openfolder_down;

        public Image SelectFolderNormal => ResourceWMR.btn_selectfolder_normal;

        public Image SelectFolderHover => ResourceWMR.btn_selectfolder_hover;

        public Image SelectFolderDown => ResourceWMR.btn_selectfolder_down;

        public Image AccountNormal => ResourceWMR.account_normal;

        public Image AccountHover => ResourceWMR.account_hover;

        public Image AccountDown => ResourceWMR.account_down;

        public Image MessageNormal => ResourceWMR.message;

        public Image MessageHover => ResourceWMR.message_hover;

        public Image MessageDown => ResourceWMR.message_down;

        /// <summary>
        /// Virtual, one of the two members a derived table can override to change branding while
        /// keeping every other image.
        /// </summary>
        public virtual Image AboutLogo => ResourceWMR.logo128;

        public Image PlayerVideoPlayNormal => ResourceWMR.video_play;

        public Image PlayerVideoPlayHover => ResourceWMR.video_play_hover;

        public Image PlayerVideoPlayDown => ResourceWMR.video_play_down;

        public Image PlayerVideoPauseNormal => ResourceWMR.video_stop;

        public Image PlayerVideoPauseHover => ResourceWMR.video_stop_hover;

        public Image PlayerVideoPauseDown => ResourceWMR.video_stop_down;

        /// <summary>
        /// The player's start and end gripper images have only normal and hover variants, with no
        /// pressed state.
        /// </summary>
        public Image PlayerSelectGripperStartNormal => ResourceWMR.left_dot_2x;

        public Image PlayerSelectGripperStartHover => ResourceWMR.left_dot_hover_2x;

        public Image PlayerSelectGripperEndNormal => ResourceWMR.right_dot_2x;

        public Image PlayerSelectGripperEndHover => ResourceWMR.right_dot_hover_2x;

        /// <summary>
        /// Cursor images are returned as Image values, not Cursor objects.
        /// </summary>
        public Image CursorCross => ResourceWMR.cursor_szj;

        public Image CursorBrush => ResourceWMR.cursor_pen;

        #endregion

        #region Icon

        /// <summary>
        /// This is the only Icon member, and it comes from Properties.Resources rather than
        /// ResourceWMR. It is virtual for the same reason as AboutLogo.
        /// </summary>
        public virtual Icon AppIcon => Properties.Resources.wmremover;

        #endregion

        #region Wipe off watermark

        /// <summary>
        /// Each tool here has normal, down and hover images.
        /// </summary>
        public Image BrokenLine => ResourceWMR.broken_line;
        public Image BrokenLineDown => ResourceWMR.broken_line_down;
        public Image BrokenLineHover => ResourceWMR.broken_line_hover;
        public Image Brush => ResourceWMR.brush;
        public Image BrushDown => ResourceWMR.brush_down;
        public Image BrushHover => ResourceWMR.brush_hover;
        public Image Marquee => ResourceWMR.marquee;
        public Image MarqueeDown => ResourceWMR.marquee_down;
        public Image MarqueeHover => ResourceWMR.marquee_hover;
        public Image Reconvert => ResourceWMR.reconvert;
        public Image ReconvertDown => ResourceWMR.reconvert_down;
        public Image ReconvertHover => ResourceWMR.reconvert_hover;
        public Image Undo => ResourceWMR.undo;
        public Image UndoDown => ResourceWMR.undo_down;
        public Image UndoHover => ResourceWMR.undo_hover;
        /// <summary>
        /// DropDown_Down and DropDown_Hover put an underscore in the member name, unlike the other
        /// Down/Hover members, so callers must use these exact spellings.
        /// </summary>
        public Image DropDown => ResourceWMR.dropDown;
        public Image DropDown_Down => ResourceWMR.dropDown_down;
        public Image DropDown_Hover => ResourceWMR.dropDown_hover;

        #endregion Wipe off watermark

        #region 通用界面

        /// <summary>
        /// These are the message box state images. MsgBox_Finish maps to the resource named finish
        /// rather than to a msgbox_ entry.
        /// </summary>
        public Image MsgBox_Info => ResourceWMR.msgbox_info;
        public Image MsgBox_Error => ResourceWMR.msgbox_error;
        public Image MsgBox_Question => ResourceWMR.msgbox_question;
        public Image MsgBox_Finish => ResourceWMR.finish;
        /// <summary>
        /// CloseForm is the normal state of the close button and reads imgCloseNormal.
        /// </summary>
        public Image CloseForm => ResourceWMR.imgCloseNormal;
        public Image CloseFormHover => ResourceWMR.imgCloseHover;
        public Image CloseFormDown => ResourceWMR.imgCloseDown;
        public Image ImageAddMark => ResourceWMR.imageAddMark;
        public Image ImageRemoveMark => ResourceWMR.imageRemoveMark;
        public Image VideoAddMark => ResourceWMR.videoAddMark;
        public Image VideoRemoveMark => ResourceWMR.videoRemoveMark;
        public Image ShortVideoNoMark => ResourceWMR.shortVideoNoMark;
        public Image HomePageHover => ResourceWMR.homePageHover;
        public Image HomePage => ResourceWMR.homePageNormal;
        public Image HomePageDown => ResourceWMR.homePageHover;
        public Image LeanNormal => ResourceWMR.leanNormal;
        public Image LeanHover => ResourceWMR.leanHover;
        public Image LeanDown => ResourceWMR.leanDown;
        public Image AddImageMark => ResourceWMR.addImgMark;
        public Image AddImageMarkHover => ResourceWMR.addImgMarkHover;
        public Image AddImageMarkDown => ResourceWMR.addImgMarkDown;
        public Image AddTextMark => ResourceWMR.addTextMark;
        public Image AddTextMarkHover => ResourceWMR.addTextMarkHover;
        public Image AddTextMarkDown => ResourceWMR.addTextMarkDown;
        public Image BoldNormal => ResourceWMR.boldNormal;
        public Image BoldHover => ResourceWMR.boldHover;
        public Image BoldDown => ResourceWMR.boldDown;
        /// <summary>
        /// ButtonClose reads closetBtn and is a separate image from the CloseForm triple.
        /// </summary>
        public Image ButtonClose => ResourceWMR.closetBtn;
        public Image Sudoku => ResourceWMR.sudoku;
        public Image ImageTipArrow => ResourceWMR.arrow;
        public Image ImageTipArrow2 => ResourceWMR.arrow2;

        #endregion 通用界面

        /// <summary>
        /// VIP sits outside every region and has a single state.
        /// </summary>
        public Image VIP => ResourceWMR.VIP;
    }
}
