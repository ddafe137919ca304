/*
 * Collects a new child's name, birth date, optional photo and a monitor-only flag, and sends them
 * to the service to create the child profile. The day, month and year lists are built in the
 * constructor, and each starts on today's day, month and year-minus-one. On Add, the name is
 * validated and the three pick-lists are parsed into one date. A child younger than a year is
 * rejected, and any chosen photo is shrunk and JPEG-encoded to Base64 before the service call. On
 * success the view returns to the assign-child screen with the parameters it was opened with.
 */
using Microsoft.Win32;
using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Results;
using Valtedor.Service;
using Valtedor.Stores;
using Valtedor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace UI.ViewModels
{
    internal class AddChildViewModel : InputValidationViewModelBase, ISupportNavigateBack
    {
        /// <summary>
        /// Set only once validation and the age check have passed. While true, further Add clicks
        /// return at once, so no second request starts while one is awaited.
        /// </summary>
        private bool _apiInProgress;

        public bool ApiInProgress
        {
            get => _apiInProgress;
            set => SetProperty(ref _apiInProgress, value);
        }

        /// <summary>
        /// Set to true when the chosen date is less than 365 days before now. It is cleared again
        /// once a date passes that check.
        /// </summary>
        private bool _birthDateInvalid;

        public bool BirthDateInvalid
        {
            get => _birthDateInvalid;
            set => SetProperty(ref _birthDateInvalid, value);
        }

        private bool _monitorOnly;

        public bool MonitorOnly
        {
            get => _monitorOnly;
            set => SetProperty(ref _monitorOnly, value);
        }

        private BitmapImage _userImage;
        public BitmapImage UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        /// <summary>
        /// Holds the path of the chosen picture. The path is read again at submit time to build the
        /// resized upload.
        /// </summary>
        private string _userImageFileName;
        public string UserImageFileName
        {
            get => _userImageFileName;
            set
            {
                // The preview is rebuilt from the path before the name is stored, so the value
                // must be a non-null string that the Uri constructor accepts, such as the absolute
                // path that the file dialog returns.
                UserImage = new BitmapImage(new Uri(value));
                SetProperty(ref _userImageFileName, value);
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private string _childName;

        [Required(ErrorMessage = "Child Name is required")]
        public string ChildName
        {
            get => _childName;
            set => SetProperty(ref _childName, value);
        }

        public IEnumerable<string> Days { get; }

        private string _selectedDay;
        public string SelectedDay
        {
            get => _selectedDay;
            set => SetProperty(ref _selectedDay, value);
        }

        /// <summary>
        /// Maps month numbers 1 to 12 to the abbreviations that the "MMM" pattern expects under the
        /// invariant culture. This lets the selected text be parsed back into a date.
        /// </summary>
        private Dictionary<int, string> MonthValueMap;
        public IEnumerable<string> Months { get; }

        private string _selectedMonth;
        public string SelectedMonth
        {
            get => _selectedMonth;
            set => SetProperty(ref _selectedMonth, value);
        }

        public IEnumerable<string> Years { get; }

        private string _selectedYear;
        public string SelectedYear
        {
            get => _selectedYear;
            set => SetProperty(ref _selectedYear, value);
        }

        private DelegateCommand _addChildCommand;
        public DelegateCommand AddChildCommand => _addChildCommand ?? (_addChildCommand = new DelegateCommand(ExecuteAddChildCommand));

        private DelegateCommand _selectUserImageCommand;
        public DelegateCommand SelectUserImageCommand => _selectUserImageCommand ?? (_selectUserImageCommand = new DelegateCommand(ExecuteSelectUserImageCommand));

        public bool CanGoBack => true;

        /// <summary>
        /// Kept so that both the back path and the fallback after a successful add reopen the
        /// assign-child screen for the same account and origin.
        /// </summary>
        private readonly AssignChildViewModel.Params _assignChildParams;
        private readonly IValtedorService _valtedorService;
        private readonly IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> _assignChildNavigationService;
        private readonly NavigationStore _navigationStore;


        public AddChildViewModel(
            AssignChildViewModel.Params assignChildParams,
            NavigationStore navigationStore,
            IValtedorService valtedorService,
            IParamNavigationService<AssignChildViewModel.Params, AssignChildViewModel> assignChildNavigationService)
        {
            _assignChildParams = assignChildParams;
            _navigationStore = navigationStore;
            _valtedorService = valtedorService;
            _assignChildNavigationService = assignChildNavigationService;

            MonitorOnly = false;

            // Always offers days 1 to 31 whatever the month. An impossible combination is caught
            // only when the date is parsed.
            Days = Enumerable.Range(1, 31).Select(b => b.ToString());
            SelectedDay = DateTime.Today.Day.ToString();

            MonthValueMap = new Dictionary<int, string>();
            MonthValueMap[1] = "Jan";
            MonthValueMap[2] = "Feb";
            MonthValueMap[3] = "Mar";
            MonthValueMap[4] = "Apr";
            MonthValueMap[5] = "May";
            MonthValueMap[6] = "Jun";
            MonthValueMap[7] = "Jul";
            MonthValueMap[8] = "Aug";
            MonthValueMap[9] = "Sep";
            MonthValueMap[10] = "Oct";
            MonthValueMap[11] = "Nov";
            MonthValueMap[12] = "Dec";

            Months = MonthValueMap.Values;
            // The current month number, such as 3, is turned into its abbreviation, "Mar", so it
            // matches an entry in Months.
            SelectedMonth = MonthValueMap[DateTime.Today.Month];

            // For current year Y this gives Y-20 up to Y-1, reversed so the newest comes first,
            // and it starts on Y-1. The current year itself is never offered.
            Years = Enumerable.Range(DateTime.Now.Year - 20, 20).Reverse().Select(year => year.ToString());
            SelectedYear = Years.First();
        }

        /// <summary>
        /// Awaited from an async void handler. Every failure inside the try block is turned into
        /// ErrorMessage rather than escaping.
        /// </summary>
        private async void ExecuteAddChildCommand()
        {
            ErrorMessage = string.Empty;

            if (!Validate(nameof(ChildName), ChildName, null))
            {
                return;
            }

            if (ApiInProgress)
            {
                return;
            }
            Logger.LogInfo("AddChildViewModel::ExecuteAddChildCommand() MonitorOnly:" + MonitorOnly.ToString());

            try
            {
                // For example "5 Mar" plus a year parses to the 5th of March. "31 Feb" throws a
                // FormatException, which the catch below shows as ErrorMessage.
                DateTime birthDate = DateTime.ParseExact(SelectedDay + " " + SelectedMonth + " " + SelectedYear, "d MMM yyyy", CultureInfo.InvariantCulture);
                Logger.LogInfo("BirthDay:" + birthDate.ToString());
                // Compares elapsed time against exactly 365 days, so a birthday one calendar year
                // ago in a leap-year span can still fall short by a day.
                if (DateTime.Now - birthDate < TimeSpan.FromDays(365))
                {
                    Logger.LogInfo("BirthDate less than 1 year"); 
                    BirthDateInvalid = true;
                    return;
                }
                BirthDateInvalid = false;

                ApiInProgress = true;
                string userImage = null;
                if (UserImageFileName != null)
                {
                    using (Image imageFile = Image.FromFile(UserImageFileName))
                    {
                        var originalSize = new Size(imageFile.Width, imageFile.Height);
                        var maxSize = 400;
                        // The smaller of the two ratios keeps the aspect ratio and fits both sides
                        // within 400 pixels. A 1600x1200 image gives 0.25 and 0.333, so 0.25 and
                        // 400x300. A 200x100 image gives 2 and 4, so it is enlarged to 400x200.
                        var resizeRatio = new List<float> { maxSize / (float)originalSize.Width, maxSize / (float)originalSize.Height }.Min();
                        var newSize = new Size((int)Math.Floor(originalSize.Width * resizeRatio), (int)Math.Floor(originalSize.Height * resizeRatio));
                        using (Image resizedImage = new Bitmap(imageFile, newSize))
                        {
                            var encoder = ImageFormat.Jpeg;
                            var encParams = new EncoderParameters(1);
                            // JPEG quality of 50 on the 0 to 100 scale trades picture detail for a
                            // smaller Base64 payload.
                            encParams.Param[0] = new EncoderParameter(Encoder.Quality, 50L);

                            var memoryStream = new MemoryStream();
                            resizedImage.Save(memoryStream, GetEncoder(encoder), encParams);
                            userImage = Convert.ToBase64String(memoryStream.ToArray(), Base64FormattingOptions.None);
                        }
                    }
                }

                // userImage stays null when no picture was chosen. The third argument is 4 when
                // MonitorOnly is set and 7 otherwise.
                Result result = await _valtedorService.AddChildAsync(ChildName, birthDate, MonitorOnly ? 4 : 7, userImage);

                if (result.Success)
                {
                    // Going back through the store's history returns to the assign-child instance
                    // that opened this screen. When no history entry exists, a fresh one is opened
                    // with the saved parameters.
                    if (_navigationStore.NavigateBackCommand.CanExecute(null))
                    {
                        _navigationStore.NavigateBackCommand.Execute(null); // Navigate back to Assign Child screen where this screen has appeared. This is done to preserve the assign child params
                    }
                    else
                    {
                        Logger.LogError("Unable to navigate back");
                        _assignChildNavigationService.Navigate(_assignChildParams);
                    }
                }
                else if (result is IErrorResult errorResult)
                {
                    ErrorMessage = errorResult.Message;
                }
            }
            catch (Exception e)
            {
                // Also catches parse and image-loading errors, because these happen inside the try
                // block.
                ErrorMessage = e.Message;
                Logger.LogError("AddChildViewModel::ExecuteAddChildCommand() Message:" + e.Message, e);
            }
            // Reached after success, error result or exception. The early returns for a too-young
            // child happen before the flag is set.
            ApiInProgress = false;
        }

        private void ExecuteSelectUserImageCommand()
        {
            var fileDialog = new OpenFileDialog
            {
                Title = "Select a Picture",
                Multiselect = false,
                Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
                "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
                "Portable Network Graphic (*.png)|*.png"
            };

            // ShowDialog returns a nullable bool, so cancelling or closing the dialog leaves the
            // current picture unchanged.
            if (fileDialog.ShowDialog() == true)
            {
                UserImageFileName = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Called for the back action. It reopens assign-child with the same parameters instead of
        /// using navigation history.
        /// </summary>
        public void NavigateBack()
        {
            _assignChildNavigationService.Navigate(_assignChildParams);
        }

        /// <summary>
        /// Finds the registered codec whose FormatID equals the format's Guid, and returns null
        /// when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
