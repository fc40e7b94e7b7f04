/*
 * Holds a file answer to a questionnaire question: the chosen file's display name, its path, its
 * base64 content and an image preview. OnUploadCommand picks the source from QuestionFileViewType,
 * sending File to the file picker and any other type to the camera; both paths fill FileName, Url
 * and Base64 from MediaSystem and then raise UpdateProperties. BuildResponseDTOAsync sends only
 * Base64 and FileName, so Url and the preview stay on the device, and Load rebuilds the preview
 * from the stored base64 instead of a path. Snapshot copies the four fields and Revert puts them
 * back before calling base.Revert.
 */
using ObreRo.Enums;
using ObreRo.Systems;
using RedCorners;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Questionnaires;
using System;
using System.Threading.Tasks;
using System.IO;

namespace ObreRo.ViewModels
{
    public class QuestionFileViewModel : QuestionViewModelBase
    {
        public string Url { get; set; }
        public QuestionFileViewType QuestionFileViewType { get; set; }
        /// <summary>
        /// The match is case-insensitive and needs no dot, so "Photo.JPG" counts as an image and so
        /// would a name ending in "xpng".
        /// </summary>
        public bool IsImage { get { return FileNameEndsWith("jpg") || FileNameEndsWith("jpeg") || FileNameEndsWith("png"); } }
        /// <summary>
        /// False when FileName is null or empty, so a question with no file is neither an image nor
        /// another file.
        /// </summary>
        public bool IsOtherFile { get { return FileName.HasValue() && !IsImage; } }
        public string FileName { get; set; }
        public string Base64 { get; set; }
        public Xamarin.Forms.ImageSource FileImageSource { get; set; }

        public QuestionFileViewModel(QuestionDTO model, int userId, bool isStatModeOnly) : base(model, userId, isStatModeOnly)
        {

        }
        public override bool HasResponse
        {
            get
            {
                // Any one of name, path or preview is enough, so a response loaded only with a
                // file name still counts as answered.
                return FileName.HasValue() || Url.HasValue() || FileImageSource != null;
            }
        }
        protected override void LoadModel(QuestionDTO model)
        {
            base.LoadModel(model);
        }
        /// <summary>
        /// Each read builds a new Command, so the choice between picker and camera is made when the
        /// command runs.
        /// </summary>
        public Xamarin.Forms.Command OnUploadCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    if (QuestionFileViewType == QuestionFileViewType.File)
                    {
                        PickFileCommand.Execute(null);
                    }
                    else
                    {
                        PickCameraFileCommand.Execute(null);
                    }
                });
            }
        }
        public Xamarin.Forms.Command PickCameraFileCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    var imagePath = await MediaSystem.Instance.GetImageAsync();
                    // A null path means nothing was captured, and the current answer is left
                    // unchanged.
                    if (imagePath == null) return;
                    // If the returned path is not an existing file, the whole string is kept as
                    // the name.
                    if (File.Exists(imagePath))
                        FileName = Path.GetFileName(imagePath);
                    else
                        FileName = imagePath;
                    Url = imagePath;
                    Base64 = await MediaSystem.Instance.LoadBase64Async(imagePath);
                    // The camera path always builds a preview whatever the extension, unlike
                    // PickFileCommand.
                    FileImageSource = Xamarin.Forms.ImageSource.FromFile(Url);
                    UpdateProperties();
                });
            }
        }
        public Xamarin.Forms.Command PickFileCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    var files = await MediaSystem.Instance.PickFileAsync();
                    // Only the first picked file is used; an empty or null list leaves the answer
                    // unchanged.
                    if (files == null || files.Count == 0) return;
                    if (File.Exists(files[0]))
                        FileName = Path.GetFileName(files[0]);
                    else
                        FileName = files[0];
                    Url = files[0];
                    Base64 = await MediaSystem.Instance.LoadBase64Async(files[0]);
                    // Only jpg, jpeg and png get a preview; for any other file FileImageSource
                    // keeps its previous value.
                    if (IsImage)
                    {
                        FileImageSource = Xamarin.Forms.ImageSource.FromFile(Url);
                    }
                    UpdateProperties();
                });
            }
        }
        public Xamarin.Forms.Command DownloadAndSaveFileCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    // Decodes the held content and saves it under FileName; nothing happens when
                    // there is no content.
                    if (Base64.HasValue())
                    {
                        await Systems.FileSystem.SaveToAppDataAsync(new MemoryStream(Convert.FromBase64String(Base64)), FileName);
                    }
                });
            }
        }
        public Xamarin.Forms.Command ResetCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    Url = null;
                    Base64 = null;
                    FileName = null;
                    FileImageSource = null;
                    UpdateProperties();
                });
            }
        }



        protected override async Task BuildResponseDTOAsync(QuestionResponseDTO dto)
        {
            await base.BuildResponseDTOAsync(dto);

            dto.FileBase64 = Base64;

            dto.FileName = FileName;
        }
        public override string ToString()
        {
            return FileName ?? "N/A";
        }

        /// <summary>
        /// Written by Snapshot and read by Revert; a Revert with no earlier Snapshot sets all four
        /// fields to null.
        /// </summary>
        string snapshotUrl;
        string snapshotBase64;
        string snapshotFileName;
        Xamarin.Forms.ImageSource snapshotFileImageSource;
        public override void Snapshot()
        {
            base.Snapshot();

            snapshotUrl = Url;
            snapshotBase64 = Base64;
            snapshotFileName = FileName;
            snapshotFileImageSource = FileImageSource;
        }
        public override void Revert()
        {
            Url = snapshotUrl;
            Base64 = snapshotBase64;
            FileName = snapshotFileName;
            FileImageSource = snapshotFileImageSource;

            base.Revert();
        }

        protected override void Load(QuestionResponseDTO dto)
        {
            base.Load(dto);

            FileName = dto.FileName;
            
            Base64 = dto.FileBase64;
            // The stream factory runs lazily and reads Base64 at that time, so a later change to
            // Base64 changes what this source decodes; a response with no content gets no preview.
            FileImageSource = Base64.HasValue() ? Xamarin.Forms.ImageSource.FromStream(() =>
            {
                return new MemoryStream(Convert.FromBase64String(Base64));
            }) : null;
        }

        public async override void LoadValueFromQuestionDto()
        {
            // Only the name is taken from Model.Value; path, content and preview are untouched,
            // yet a non-empty value alone makes HasResponse true.
            FileName = Model.Value;
            UpdateProperties();
            base.LoadValueFromQuestionDto();
        }

        bool FileNameEndsWith(string ext)
        {
            return FileName.HasValue() && FileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
