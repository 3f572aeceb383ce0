/*
 * Supplies the interface's images and icons from the 2x-named entries of Resource.ResourceWMR, so
 * a caller asking for a button, cursor or dialog image gets that variant without knowing any
 * resource name. Each member is a getter that reads the resource property on every access, and the
 * class keeps no state of its own. Many controls come as Normal, Hover and Down sets that a button
 * swaps between as the pointer moves over it and presses it. Only AboutLogo and AppIcon are
 * virtual, so a derived table can change the logo and icon while keeping every other image.
 */
using Zenvitor.WatermarkRemover.Properties;
using System.Drawing;

namespace Zenvitor.WatermarkRemover {
    /// <summary>
    /// Callers can reach these images through IResTable, so another implementation can be supplied
    /// without changing the code that draws with them.
    /// </summary>
    class LargeCustomResTable : IResTable {
        /// <summary>
        /// The unsuffixed name is the resting image. The Down and Hover members that follow are the
        /// pressed and pointer-over forms of the same control, and this pattern repeats through
        /// most of the table.
        /// </summary>
        public Image ImageView => Resource.ResourceWMR.imageView_2x;
        public Image ImageViewDown => Resource.ResourceWMR.imageViewDown_2x;
        public Image ImageViewHover => Resource.ResourceWMR.imageViewHover_2x;
        public Image VideoView => Resource.ResourceWMR.videoView_2x;
        public Image VideoViewDown => Resource.ResourceWMR.videoViewDown_2x;
        public Image VideoViewHover => Resource.ResourceWMR.videoViewHover_2x;
        public Image Drag => Resource.ResourceWMR.drag_2x;
        public Image DragDown => Resource.ResourceWMR.dragDown_2x;
        public Image DragHover => Resource.ResourceWMR.dragHover_2x;
        public Image AddImage => Resource.ResourceWMR.addImage_2x;
        public Image CheckWaterMark => Resource.ResourceWMR.checkWaterMark_2x;
        public Image SaveConvert => Resource.ResourceWMR.saveConvert_2x;
        public Image NextStep => Resource.ResourceWMR.nextStep_2x;
        public Image Increase => Resource.ResourceWMR.increase_2x;
        public Image IncreaseDown => Resource.ResourceWMR.increaseDown_2x;
        public Image IncreaseHover => Resource.ResourceWMR.increaseHover_2x;
        public Image AddVideo => Resource.ResourceWMR.addVideo_2x;
        public Image VideoCheckWaterMark => Resource.ResourceWMR.videoCheckWaterMark_2x;
        public Image VideoSaveConvert => Resource.ResourceWMR.VideoSaveConvert_2x;
        public Image Garbage => Resource.ResourceWMR.garbage_2x;
        public Image GarbageDown => Resource.ResourceWMR.garbageDown_2x;
        public Image GarbageHover => Resource.ResourceWMR.garbageHover_2x;
        public Image Left => Resource.ResourceWMR.left_2x;
        public Image LeftDown => Resource.ResourceWMR.leftDown_2x;
        public Image LeftHover => Resource.ResourceWMR.leftHover_2x;
        public Image Right => Resource.ResourceWMR.right_2x;
        public Image RightDown => Resource.ResourceWMR.rightDown_2x;
        public Image RightHover => Resource.ResourceWMR.rightHover_2x;
        public Image SegmenttoWatermark => Resource.ResourceWMR.segmenttowatermark_2x;
        public Image SegmenttoWatermarkDown => Resource.ResourceWMR.segmenttowatermarkDown_2x;
        public Image SegmenttoWatermarkHover => Resource.ResourceWMR.segmenttowatermarkHover_2x;
        public Image TheWatermark => Resource.ResourceWMR.thewatermark_2x;
        public Image TheWatermarkDown => Resource.ResourceWMR.thewatermarkDown_2x;
        public Image TheWatermarkHover => Resource.ResourceWMR.thewatermarkHover_2x;
        /// <summary>
        /// Check has only a resting and a pressed form, with no hover image.
        /// </summary>
        public Image Check => Resource.ResourceWMR.check_2x;
        public Image CheckDown => Resource.ResourceWMR.checkDown_2x;
        public Image Delete => Resource.ResourceWMR.delete_2x;
        public Image DeleteDown => Resource.ResourceWMR.deleteDown_2x;
        public Image DeleteHover => Resource.ResourceWMR.deleteHover_2x;
        /// <summary>
        /// These folder buttons read resources named with an x2 suffix rather than _2x. Each getter
        /// binds to a resource property by its exact name, so a misspelled name fails to compile.
        /// </summary>
        public Image OpenFolderNormal => Resource.ResourceWMR.btn_openfolder_normal_x2;
        public Image OpenFolderHover => Resource.ResourceWMR.btn_openfolder_hover_x2;
        public Image OpenFolderDown => Resource.ResourceWMR.btn_openfolder_down_x2;
        public Image SelectFolderNormal => Resource.ResourceWMR.btn_selectfolder_normal_x2;
        public Image SelectFolderHover => Resource.ResourceWMR.btn_selectfolder_hover_x2;
        public Image SelectFolderDown => Resource.ResourceWMR.btn_selectfolder_down_x2;

        public Image AccountNormal => Resource.ResourceWMR.account_normal_2x;
        public Image AccountHover => Resource.ResourceWMR.account_hover_2x;
        public Image AccountDown => Resource.ResourceWMR.account_down_2x;
        public Image MessageNormal => Resource.ResourceWMR.message_2x;
        public Image MessageHover => Resource.ResourceWMR.message_hover_2x;
        public Image MessageDown => Resource.ResourceWMR.message_down_2x;
        /// <summary>
        /// Unlike most members here this is virtual, so a derived table can show a different logo.
        /// This one returns the logo256 resource rather than a 2x-named variant.
        /// </summary>
        public virtual Image AboutLogo => Resource.ResourceWMR.logo256;
        
        /// <summary>
        /// The Pause images come from resources named video_stop, and callers see only the Play and
        /// Pause names.
        /// </summary>
        public Image PlayerVideoPlayNormal => Resource.ResourceWMR.video_play_x2;
        public Image PlayerVideoPlayHover => Resource.ResourceWMR.video_play_hover_x2;
        public Image PlayerVideoPlayDown => Resource.ResourceWMR.video_play_down_x2;
        public Image PlayerVideoPauseNormal => Resource.ResourceWMR.video_stop_x2;
        public Image PlayerVideoPauseHover => Resource.ResourceWMR.video_stop_hover_x2;
        public Image PlayerVideoPauseDown => Resource.ResourceWMR.video_stop_down_x2;


        /// <summary>
        /// The start and end grippers each have a Normal and a Hover image but no Down image, so
        /// there is no pressed form to request.
        /// </summary>
        public Image PlayerSelectGripperStartNormal => Resource.ResourceWMR.left_dot_2x;
        public Image PlayerSelectGripperStartHover => Resource.ResourceWMR.left_dot_hover_2x;

        public Image PlayerSelectGripperEndNormal => Resource.ResourceWMR.right_dot_2x;
        public Image PlayerSelectGripperEndHover => Resource.ResourceWMR.right_dot_hover_2x;

        /// <summary>
        /// The two cursor images read resources without a scale suffix, unlike the button images
        /// around them.
        /// </summary>
        public Image CursorCross => Resource.ResourceWMR.cursor_szj;
        public Image CursorBrush => Resource.ResourceWMR.cursor_pen;

        /// <summary>
        /// This is virtual and typed Icon rather than Image. It is read from Properties.Resources
        /// instead of ResourceWMR, and a derived table can override it to change the application
        /// icon.
        /// </summary>
        public virtual Icon AppIcon => Properties.Resources.wmremover;

        /// <summary>
        /// These drawing tools (broken line, brush and marquee) each follow the resting, Down and
        /// Hover pattern.
        /// </summary>
        public Image BrokenLine => Resource.ResourceWMR.broken_line_2x;

        public Image BrokenLineDown => Resource.ResourceWMR.broken_line_down_2x;

        public Image BrokenLineHover => Resource.ResourceWMR.broken_line_hover_2x;

        public Image Brush => Resource.ResourceWMR.brush_2x;

        public Image BrushDown => Resource.ResourceWMR.brush_down_2x;

        public Image BrushHover => Resource.ResourceWMR.brush_hover_2x;

        public Image Marquee => Resource.ResourceWMR.marquee_2x;

        public Image MarqueeDown => Resource.ResourceWMR.marquee_down_2x;

        public Image MarqueeHover => Resource.ResourceWMR.marquee_hover_2x;

        public Image Reconvert => Resource.ResourceWMR.reconvert_2x;

        public Image ReconvertDown => Resource.ResourceWMR.reconvert_down_2x;

        public Image ReconvertHover => Resource.ResourceWMR.reconvert_hover_2x;

        public Image Undo => Resource.ResourceWMR.undo_2x;

        public Image UndoDown => Resource.ResourceWMR.undo_down_2x;

        public Image UndoHover => Resource.ResourceWMR.undo_hover_2x;

        /// <summary>
        /// The pressed and hover forms use an underscore in the member name, as DropDown_Down,
        /// because DropDownDown would read ambiguously.
        /// </summary>
        public Image DropDown => Resource.ResourceWMR.dropDown_2x;

        public Image DropDown_Down => Resource.ResourceWMR.dropDown_down_2x;

        public Image DropDown_Hover => Resource.ResourceWMR.dropDown_hover_2x;

        /// <summary>
        /// For the message box images, info, error and question read msgbox resources, while the
        /// finish image reads finish_2x.
        /// </summary>
        public Image MsgBox_Info => Resource.ResourceWMR.msgbox_info_x2;

        public Image MsgBox_Error => Resource.ResourceWMR.msgbox_error_x2;

        public Image MsgBox_Question => Resource.ResourceWMR.msgbox_question_x2;

        public Image MsgBox_Finish => Resource.ResourceWMR.finish_2x;

        /// <summary>
        /// For the window close button, the resting image is named CloseForm with no Normal suffix.
        /// </summary>
        public Image CloseForm => Resource.ResourceWMR.imgCloseNormal_2x;

        public Image CloseFormHover => Resource.ResourceWMR.imgCloseHover_2x;

        public Image CloseFormDown => Resource.ResourceWMR.imgCloseDown_2x;


        /// <summary>
        /// These five images each have a single form, with no hover or pressed variant.
        /// </summary>
        public Image ImageAddMark => Resource.ResourceWMR.imageAddMark_2x;

        public Image ImageRemoveMark => Resource.ResourceWMR.imageRemoveMark_2x;

        public Image VideoAddMark => Resource.ResourceWMR.videoAddMark_2x;

        public Image VideoRemoveMark => Resource.ResourceWMR.videoRemoveMark_2x;

        public Image ShortVideoNoMark => Resource.ResourceWMR.shortVideoNoMark_2x;

        /// <summary>
        /// Here the hover image is listed before the resting one, but member order has no effect on
        /// the interface.
        /// </summary>
        public Image HomePageHover => Resource.ResourceWMR.homePageHover_2x;

        public Image HomePage => Resource.ResourceWMR.homePageNormal_2x;

        public Image HomePageDown => Resource.ResourceWMR.homePageDown_2x;

        public Image LeanNormal => Resource.ResourceWMR.leanNormal_2x;

        public Image LeanHover => Resource.ResourceWMR.leanHover_2x;

        public Image LeanDown => Resource.ResourceWMR.leanDown_2x;

        /// <summary>
        /// The add-image and add-text watermark buttons, and the bold toggle below, each come as
        /// resting, hover and pressed sets.
        /// </summary>
        public Image AddImageMark => Resource.ResourceWMR.addImgMark_2x;

        public Image AddImageMarkHover => Resource.ResourceWMR.addImgMarkHover_2x;

        public Image AddImageMarkDown => Resource.ResourceWMR.addImgMarkDown_2x;

        public Image AddTextMark => Resource.ResourceWMR.addTextMark_2x;

        public Image AddTextMarkHover => Resource.ResourceWMR.addTextMarkHover_2x;

        public Image AddTextMarkDown => Resource.ResourceWMR.addTextMarkDown2x;

        public Image BoldNormal => Resource.ResourceWMR.boldNormal_2x;

        public Image BoldHover => Resource.ResourceWMR.boldHover_2x;

        public Image BoldDown => Resource.ResourceWMR.boldDown_2x;

        /// <summary>
        /// ButtonClose reads closeBtn_2x, which is a separate resource from the CloseForm images
        /// above.
        /// </summary>
        public Image ButtonClose => Resource.ResourceWMR.closeBtn_2x;

        public Image Sudoku => Resource.ResourceWMR.sudoku_2x;

        /// <summary>
        /// There are two tip arrows, read from the arrow and arrow2 resources.
        /// </summary>
        public Image ImageTipArrow => Resource.ResourceWMR.arrow_2x;

        public Image ImageTipArrow2 => Resource.ResourceWMR.arrow2_2x;

        /// <summary>
        /// A new IResTable member must get a getter in each class implementing the interface, or
        /// that class will not compile.
        /// </summary>
        public Image VIP => Resource.ResourceWMR.VIP_2x;
    }
}
