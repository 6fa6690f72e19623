/*
 * Shows the photo files attached to one owner as a gallery: a main image with previous and next
 * arrows, a counter, a thumbnail strip and a full-screen popup, plus optional add and delete
 * buttons. Initialize must run first, because it stores the owner id and type that AddFile later
 * stamps on new files and that every reload of FileList uses. All views read the shared
 * _currentIndex and FileList, so the inline viewer and the popup always show the same image.
 * Navigation only moves the index, while add and delete write through _fdm and then adjust the
 * list and the index.
 */
using Data;
using Data.Localization;
using Data.VO.Commons;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR;
using Microsoft.JSInterop;
using WebCommon.Services.Components;
using WebControls.Controls;

namespace WebCommon.Components.Reusable
{
    [WebFilePerview.ServerRenderMode]
    public class WebFilePerview : ComponentBase
    {
        /// <summary>
        /// Position in FileList of the image shown inline and in the popup. While the list has
        /// items it stays between 0 and Count - 1, and it is 0 when the list is empty; Initialize
        /// resets it to 0.
        /// </summary>
        private int _currentIndex = 0;
        private FDM.Commons.FileFDM _fdm = new FDM.Commons.FileFDM();
        /// <summary>
        /// Bound two ways to the popup's Visible parameter, so the buttons, the Escape key and the
        /// popup itself all switch full-screen mode through this one field.
        /// </summary>
        private bool _isFullscreen = false;
        private bool IsXSmallScreen = false;

        /// <summary>
        /// Null until Initialize has loaded it; code that reads it goes through HasImages or a
        /// bounds check first.
        /// </summary>
        private IList<FileVO> FileList { get; set; }

        [Parameter] public bool AllowEdit { get; set; }
        /// <summary>
        /// These are plain properties, not parameters, so the parent's markup cannot set them; only
        /// Initialize assigns them.
        /// </summary>
        public Guid OwnerId { get; set; }
        public string OwnerType { get; set; }
        [Inject] public CommonUIComponentsService CommonUIComponentsService { get; set; }

        private WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;
        private WebFileSelect FileSelect => CommonUIComponentsService.FileSelect;
        /// <summary>
        /// When FileList is null, the lifted comparison null &gt; 0 is false, so a gallery that has
        /// not been initialized counts as empty rather than throwing.
        /// </summary>
        private bool HasImages => FileList?.Count > 0;

        private FileVO? CurrentImage
        {
            get
            {
                // Guards both the empty list and an index that is out of range, such as the -1
                // that AddFile can produce, so callers only need a null check.
                if (!HasImages || _currentIndex < 0 || _currentIndex >= FileList.Count)
                    return null;
                return FileList[_currentIndex];
            }
        }

        private string CurrentImageSrc
        {
            get
            {
                FileVO? img = CurrentImage;
                // An image with no bytes renders with an empty src instead of an invalid data URI.
                if (img?.ArrayContent == null || img.ArrayContent.Length == 0)
                    return string.Empty;

                // When no content type is stored it falls back to JPEG; for example, bytes 01 02
                // 03 with an empty type give "data:image/jpeg;base64,AQID".
                string contentType = !string.IsNullOrEmpty(img.ContentType) ? img.ContentType : "image/jpeg";
                return $"data:{contentType};base64,{Convert.ToBase64String(img.ArrayContent)}";
            }
        }

        private string CounterText
        {
            get
            {
                if (!HasImages)
                    return string.Empty;
                // Shown one-based, so index 0 in a list of 3 reads "1 / 3".
                return $"{_currentIndex + 1} / {FileList.Count}";
            }
        }
        /// <summary>
        /// Entry point the parent calls to bind the gallery to an owner and load that owner's
        /// Photo-kind files; it can be called again to switch owners.
        /// </summary>
        public async Task Initialize(Guid ownerId, string ownerType)
        {
            try
            {
                this.OwnerId = ownerId;
                this.OwnerType = ownerType;
                _currentIndex = 0;
                
                FileList = await _fdm.GetFileList(ownerId, ownerType, FileVO.Kinds.Photo);
                // Needed because this method runs from outside the component's own event handlers,
                // which would otherwise trigger the re-render.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Load failures are reported in a message box instead of being rethrown, which
                // leaves the previous list and owner values in place except for the reset index.
                this.MessageBox.ShowException(ex, "Error");
            }
        }

        public async Task AddFile()
        {
            try
            {
                // Cancelling the picker or picking an empty file ends the method before anything
                // is stored.
                FileSelected selectedFile = await FileSelect.SelectPhoto(null, null);
                if (selectedFile?.File == null || selectedFile.File.Length == 0)
                    return;

                // The new record takes the owner from Initialize; when the picked file has no
                // name, Resources.Photo is used as its display name.
                FileVO newFile = new FileVO
                {
                    OwnerId = this.OwnerId,
                    OwnerType = this.OwnerType,
                    Kind = FileVO.Kinds.Photo,
                    ArrayContent = selectedFile.File,
                    FileName = selectedFile.FileName,
                    ContentType = selectedFile.FileType,
                    LocalName = selectedFile.FileName ?? Resources.Photo
                };

                await _fdm.Persist(newFile);

                // The list is reloaded from the store after saving rather than appended to
                // locally, so it matches what the store returns, including any values set during
                // persistence.
                FileList = await _fdm.GetFileList(OwnerId, OwnerType, FileVO.Kinds.Photo);
                // Selects the last entry of the reloaded list; if that list came back empty this
                // yields -1, which CurrentImage's bounds check turns into null.
                _currentIndex = FileList.Count - 1;

                StateHasChanged();
            }
            catch (Exception ex)
            {
                this.MessageBox.ShowException(ex, "Error");
            }
        }

        public async Task DeleteFile()
        {
            try
            {
                FileVO? file = CurrentImage;
                if (file == null)
                    return;

                // Nothing is deleted unless the user confirms in the dialog, which shows the
                // file's LocalName.
                var confirm = await MessageBox.OpenConfirmDeleteDialogAsync(file.LocalName, Resources.Code);
                if (!confirm)
                    return;

                // The store delete runs before the local removal, so if it throws, the list and
                // the index are left unchanged and the error is shown.
                await _fdm.Delete(file);
                FileList.RemoveAt(_currentIndex);

                // Clamps the index after removal. Deleting index 2 of 3 leaves Count 2, so the
                // index moves to 1. Deleting index 0 of 3 keeps the index at 0, which now shows
                // the next image. Removing the only image resets the index to 0 and switches to
                // the empty view.
                if (FileList.Count == 0)
                    _currentIndex = 0;
                else if (_currentIndex >= FileList.Count)
                    _currentIndex = FileList.Count - 1;

                StateHasChanged();
            }
            catch (Exception ex)
            {
                this.MessageBox.ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// The navigation methods do not call StateHasChanged themselves; they run through
        /// EventCallbacks created with this component as the receiver, and ComponentBase re-renders
        /// after such a callback finishes.
        /// </summary>
        private void GoToPrevious()
        {
            if (!HasImages || _currentIndex <= 0)
                return;

            _currentIndex--;
        }

        private void GoToNext()
        {
            // Stops at the last image instead of wrapping around to the first.
            if (!HasImages || _currentIndex >= FileList.Count - 1)
                return;

            _currentIndex++;
        }

        /// <summary>
        /// Ignores out-of-range indexes, so a click on a thumbnail whose index is no longer valid
        /// leaves the selection as it was.
        /// </summary>
        private void GoToIndex(int index)
        {
            if (!HasImages || index < 0 || index >= FileList.Count)
                return;

            _currentIndex = index;
        }

        /// <summary>
        /// These flags decide whether the left and right arrows are rendered, in both the inline
        /// viewer and the popup; IsLastImage is also true for an empty list.
        /// </summary>
        private bool IsFirstImage => _currentIndex <= 0;
        private bool IsLastImage => !HasImages || _currentIndex >= FileList.Count - 1;

        private async Task ToggleFullscreen()
        {
            _isFullscreen = !_isFullscreen;
        }

        private async Task CloseFullscreen()
        {
            _isFullscreen = false;
        }

        /// <summary>
        /// Handles only Escape, ArrowLeft and ArrowRight; any other key is ignored. The handler is
        /// attached to the popup's overlay div, so it sees only key events raised inside that
        /// overlay.
        /// </summary>
        private async Task OnFullscreenKeyDown(KeyboardEventArgs e)
        {
            switch (e.Key)
            {
                case "Escape":
                    await CloseFullscreen();
                    break;
                case "ArrowLeft":
                    GoToPrevious();
                    break;
                case "ArrowRight":
                    GoToNext();
                    break;
            }
        }

        /// <summary>
        /// Builds by hand the markup a .razor file would produce: a breakpoint watcher, the gallery
        /// container, and the full-screen popup placed after the container. The sequence numbers
        /// are fixed literals so that Blazor's diff can match nodes between renders, and each
        /// number must stay tied to its own source position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxLayoutBreakpoint>(0);
            builder.AddComponentParameter(1, "DeviceSize", DeviceSize.XSmall);
            builder.AddComponentParameter(2, "IsActive", IsXSmallScreen);
            // Writes the breakpoint's active state into IsXSmallScreen whenever the extra-small
            // device size turns on or off.
            builder.AddComponentParameter(3, "IsActiveChanged", EventCallback.Factory.Create<bool>(this, value => IsXSmallScreen = value));
            builder.CloseComponent();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "file-preview-gallery");

            // The action bar is rendered only when AllowEdit is true; without it the gallery is
            // read-only.
            if (AllowEdit)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "gallery-actions");

                builder.OpenComponent<DxButton>(11);
                builder.AddComponentParameter(12, "Text", Resources.Add);
                builder.AddComponentParameter(13, "IconCssClass", "fa-solid fa-plus");
                builder.AddComponentParameter(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddFile));
                builder.AddComponentParameter(15, "RenderStyle", ButtonRenderStyle.Primary);
                builder.AddComponentParameter(16, "CssClass", "gallery-btn");
                builder.CloseComponent();

                builder.OpenComponent<DxButton>(18);
                builder.AddComponentParameter(19, "Text", Resources.Delete);
                builder.AddComponentParameter(20, "IconCssClass", "fa-solid fa-trash");
                builder.AddComponentParameter(21, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteFile));
                builder.AddComponentParameter(22, "RenderStyle", ButtonRenderStyle.Danger);
                // Delete is disabled when there is nothing to delete, which matches DeleteFile's
                // early return when no image is selected.
                builder.AddComponentParameter(23, "Enabled", HasImages);
                builder.AddComponentParameter(24, "CssClass", "gallery-btn");
                builder.CloseComponent();

                builder.CloseElement();
            }

            // The empty state replaces the viewer and the thumbnails; it shows a second Add button
            // when editing is allowed, so the first photo can also be added from the middle of the
            // view.
            if (!HasImages)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "gallery-empty");
                builder.AddMarkupContent(28, "<span class=\"empty-icon fa-solid fa-images fa-3x\"></span>");

                builder.OpenElement(29, "span");
                builder.AddAttribute(30, "class", "empty-text");
                builder.AddContent(32, Resources.NotSet);
                builder.CloseElement();

                if (AllowEdit)
                {
                    builder.OpenComponent<DxButton>(33);
                    builder.AddComponentParameter(34, "Text", Resources.Add);
                    builder.AddComponentParameter(35, "IconCssClass", "fa-solid fa-plus");
                    builder.AddComponentParameter(36, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddFile));
                    builder.AddComponentParameter(37, "RenderStyle", ButtonRenderStyle.Primary);
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "gallery-viewer");

                // An arrow is left out entirely at either end rather than shown disabled, which
                // also keeps GoToPrevious and GoToNext from being offered at a boundary.
                if (!IsFirstImage)
                {
                    builder.OpenElement(41, "button");
                    builder.AddAttribute(42, "class", "nav-arrow nav-arrow-left");
                    builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPrevious));
                    builder.AddAttribute(44, "title", Resources.Previous);
                    builder.AddAttribute(45, "aria-label", Resources.Previous);
                    builder.AddMarkupContent(47, "<span class=\"fa-solid fa-chevron-left\"></span>");
                    builder.CloseElement();
                }

                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "main-image-wrapper");

                builder.OpenElement(51, "img");
                builder.AddAttribute(52, "class", "main-image");
                builder.AddAttribute(53, "src", CurrentImageSrc);
                builder.AddAttribute(54, "alt", CurrentImage?.LocalName ?? Resources.Photo);
                builder.CloseElement();

                builder.OpenElement(57, "span");
                builder.AddAttribute(58, "class", "image-counter");
                builder.AddContent(60, CounterText);
                builder.CloseElement();

                // This button sits inside the image wrapper, so it overlays the main image; its
                // handler flips _isFullscreen, which opens the popup.
                builder.OpenElement(62, "button");
                builder.AddAttribute(63, "class", "fullscreen-btn");
                builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleFullscreen));
                builder.AddAttribute(65, "title", "Full screen");
                builder.AddAttribute(66, "aria-label", "Full screen");
                builder.AddMarkupContent(68, "<span class=\"fa-solid fa-expand\"></span>");
                builder.CloseElement();

                builder.CloseElement();

                if (!IsLastImage)
                {
                    builder.OpenElement(69, "button");
                    builder.AddAttribute(70, "class", "nav-arrow nav-arrow-right");
                    builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToNext));
                    builder.AddAttribute(72, "title", Resources.Next);
                    builder.AddAttribute(73, "aria-label", Resources.Next);
                    builder.AddMarkupContent(75, "<span class=\"fa-solid fa-chevron-right\"></span>");
                    builder.CloseElement();
                }

                builder.CloseElement();

                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "thumbnail-strip");
                // Each iteration reuses the same sequence numbers; Blazor allows this inside a
                // loop and matches the items by their position.
                for (int i = 0; i < FileList.Count; i++)
                {
                    // Copies the loop variable, because the lambda captures a variable; capturing
                    // i directly would make every thumbnail call GoToIndex with the final value of
                    // i, which is FileList.Count, and GoToIndex would ignore it.
                    int index = i;
                    FileVO thumb = FileList[i];
                    // Uses the same data-URI rules as CurrentImageSrc, including the JPEG
                    // fallback, and embeds each file's full content as its thumbnail.
                    string thumbSrc = thumb.ArrayContent != null && thumb.ArrayContent.Length != 0
                        ? $"data:{(string.IsNullOrEmpty(thumb.ContentType) ? "image/jpeg" : thumb.ContentType)};base64,{Convert.ToBase64String(thumb.ArrayContent)}"
                        : string.Empty;
                    bool isActive = index == _currentIndex;

                    builder.OpenElement(79, "div");
                    // The active class is added only to the item at _currentIndex, so the
                    // highlight follows both arrow navigation and thumbnail clicks.
                    builder.AddAttribute(80, "class", "thumbnail-item " + (isActive ? "thumbnail-active" : ""));
                    builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToIndex(index)));
                    builder.AddAttribute(82, "role", "button");
                    builder.AddAttribute(83, "tabindex", "0");
                    builder.AddAttribute(84, "title", thumb.LocalName);

                    builder.OpenElement(86, "img");
                    builder.AddAttribute(87, "class", "thumbnail-img");
                    builder.AddAttribute(88, "src", thumbSrc);
                    builder.AddAttribute(89, "alt", thumb.LocalName);
                    builder.AddAttribute(90, "loading", "lazy");
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();

            // The popup is always part of the tree and only its Visible parameter changes, so
            // opening and closing it toggles state rather than adding or removing the component.
            builder.OpenComponent<DxPopup>(93);
            builder.AddComponentParameter(94, "CssClass", "fs-popup");
            builder.AddComponentParameter(95, "ShowHeader", false);
            builder.AddComponentParameter(96, "ShowFooter", false);
            builder.AddComponentParameter(97, "ShowCloseButton", false);
            // Outside clicks do not close it and it has no header close button, so it is closed
            // only by the body's own close button or by the Escape key.
            builder.AddComponentParameter(98, "CloseOnOutsideClick", false);
            builder.AddComponentParameter(99, "Width", "100vw");
            // The highest possible z-index keeps the full-screen layer above any other positioned
            // content on the page.
            builder.AddComponentParameter(100, "ZIndex", (int?)int.MaxValue);
            builder.AddComponentParameter(101, "Visible", _isFullscreen);
            // Keeps _isFullscreen in step when the popup changes its own visibility.
            builder.AddComponentParameter(102, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _isFullscreen = value));
            // The template ignores its context argument and reads the component's own state, so
            // the popup shows the same image, counter and arrows as the inline viewer.
            builder.AddAttribute(103, "BodyTemplate", (RenderFragment<IPopupElementInfo>)(context => body =>
            {
                body.OpenElement(104, "div");
                body.AddAttribute(105, "class", "fullscreen-overlay");
                // Keyboard navigation in full screen is wired here, on the overlay div, rather
                // than on the page.
                body.AddAttribute(106, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnFullscreenKeyDown));

                body.OpenElement(108, "div");
                body.AddAttribute(109, "class", "fullscreen-container");

                body.OpenElement(111, "button");
                body.AddAttribute(112, "class", "fs-close-btn");
                body.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseFullscreen));
                body.AddAttribute(114, "title", "Close");
                body.AddAttribute(115, "aria-label", "Close");
                body.AddMarkupContent(117, "<span class=\"fa-solid fa-xmark\"></span>");
                body.CloseElement();

                // The same first and last checks as the inline viewer, so both views show the same
                // arrows for a given index.
                if (!IsFirstImage)
                {
                    body.OpenElement(118, "button");
                    body.AddAttribute(119, "class", "fs-nav-arrow fs-nav-left");
                    body.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPrevious));
                    body.AddAttribute(121, "aria-label", Resources.Previous);
                    body.AddMarkupContent(123, "<span class=\"fa-solid fa-chevron-left\"></span>");
                    body.CloseElement();
                }

                body.OpenElement(124, "img");
                body.AddAttribute(125, "class", "fs-image");
                body.AddAttribute(126, "src", CurrentImageSrc);
                body.AddAttribute(127, "alt", CurrentImage?.LocalName ?? Resources.Photo);
                body.CloseElement();

                if (!IsLastImage)
                {
                    body.OpenElement(129, "button");
                    body.AddAttribute(130, "class", "fs-nav-arrow fs-nav-right");
                    body.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToNext));
                    body.AddAttribute(132, "aria-label", Resources.Next);
                    body.AddMarkupContent(134, "<span class=\"fa-solid fa-chevron-right\"></span>");
                    body.CloseElement();
                }

                body.OpenElement(135, "div");
                body.AddAttribute(136, "class", "fs-footer");
                body.OpenElement(138, "span");
                body.AddAttribute(139, "class", "fs-counter");
                body.AddContent(141, CounterText);
                body.CloseElement();
                body.CloseElement();

                body.CloseElement();

                // A second thumbnail strip inside the popup; it follows the same capture and
                // data-URI rules as the inline strip, with fs- prefixed classes and no title
                // attribute.
                body.OpenElement(143, "div");
                body.AddAttribute(144, "class", "fs-thumbnail-strip");
                for (int i = 0; i < FileList.Count; i++)
                {
                    int index = i;
                    FileVO thumb = FileList[i];
                    string thumbSrc = thumb.ArrayContent != null && thumb.ArrayContent.Length != 0
                        ? $"data:{(string.IsNullOrEmpty(thumb.ContentType) ? "image/jpeg" : thumb.ContentType)};base64,{Convert.ToBase64String(thumb.ArrayContent)}"
                        : string.Empty;
                    bool isActive = index == _currentIndex;

                    body.OpenElement(146, "div");
                    body.AddAttribute(147, "class", "fs-thumbnail-item " + (isActive ? "fs-thumbnail-active" : ""));
                    body.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToIndex(index)));
                    body.AddAttribute(149, "role", "button");
                    body.AddAttribute(150, "tabindex", "0");

                    body.OpenElement(152, "img");
                    body.AddAttribute(153, "class", "fs-thumbnail-img");
                    body.AddAttribute(154, "src", thumbSrc);
                    body.AddAttribute(155, "alt", thumb.LocalName);
                    body.AddAttribute(156, "loading", "lazy");
                    body.CloseElement();

                    body.CloseElement();
                }
                body.CloseElement();

                body.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Applied to the component through the attribute at the top of the class, this makes it
        /// run interactively on the server; the false argument turns prerendering off, so the
        /// component first renders with a live circuit, where its event handlers can run.
        /// </summary>
        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
