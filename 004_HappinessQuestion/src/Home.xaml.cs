/*
 * Shows one rating page. It splits the joined command-line arguments on "::" into session, child
 * and reward fields, shows the child's question read from HKEY_LOCAL_MACHINE, and lets the user
 * pick one to five stars. Each star handler repaints all five star images and records the choice
 * in currentRating, which submit_click reads. On submit with a rating, the rating and today's date
 * are written under the child's key in HKEY_CURRENT_USER, and the page swaps the question and
 * stars for a congratulation message built from childName and reward. If the logo image cannot be
 * loaded, the whole application shuts down during construction.
 */
using System;

namespace HappinessQuestion {
    
    
    /// <summary>
    /// Home
    /// </summary>
    public partial class Home : System.Windows.Controls.Page {

        /// <summary>
        /// These fields are set once by the constructor from the command-line fields. childUUID
        /// names the registry key that is read and written, while childName and reward feed the
        /// message shown after a submit.
        /// </summary>
        string sessionToken;
        string childUUID;
        string questionUUID;
        string question;
        string childName;
        string reward;

        /// <summary>
        /// Returns the text before the first occurrence of pos, or "" when pos is absent, so a
        /// missing delimiter yields an empty field rather than the whole input.
        /// </summary>
        public string before(string input, string pos)
        {
            int idx = input.IndexOf(pos);
            if (idx == -1)
                return "";

            return input.Substring(0, idx);
        }

        /// <summary>
        /// Returns the text after the first occurrence of pos. When pos is absent it returns "",
        /// which empties every field parsed after that point.
        /// </summary>
        public string after(string input, string pos)
        {
            int idx = input.IndexOf(pos);
            if (idx == -1)
                return "";

            return input.Substring(idx + pos.Length);
        }

        /// <summary>
        /// Starts from a built-in default question and returns it unchanged for an empty childUUID
        /// or when neither key exists under HKEY_LOCAL_MACHINE. The Wow6432Node path is checked
        /// first, and the plain path is opened only when that key is missing, so a value under the
        /// plain path is ignored whenever the Wow6432Node key exists.
        /// </summary>
        private string getHappinessQuestion(string childUUID)
        {
                string path64 = "Software\\Wow6432Node\\Galbera\\ChildInfo\\" + childUUID;
                string path32 = "Software\\Galbera\\ChildInfo\\" + childUUID;

                string question = "Did I work on my to-do list today?";

                if (childUUID.Length == 0)
                {
                    return question;
                }
                Microsoft.Win32.RegistryKey childKey64 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path64);
                if (childKey64 != null)
                {
                    question = childKey64.GetValue("HappinessQuestion").ToString();
                }
                else
                {
                    Microsoft.Win32.RegistryKey childKey32 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path32);
                    if (childKey32 != null)
                    {
                        question = childKey32.GetValue("HappinessQuestion").ToString();
                    }
                }
                return question;
        }
        /// <summary>
        /// Star count chosen by the user, 1 to 5; 0 means nothing is selected yet and makes
        /// submit_click show a message instead of saving.
        /// </summary>
        private int currentRating = 0;
        
        /// <summary>
        /// Home
        /// </summary>
        public Home()
        {
            this.InitializeComponent();
            System.Windows.Media.ImageSource imageSource = null;

            // Set Valtedor Logo
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "Images\\galbera-logo.png";
                imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
            }
            catch (Exception)
            {
                // A logo that fails to load ends the application with exit code -1, and the return
                // skips the argument parsing and star images below.
                System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
                System.Windows.Application.Current.Shutdown(-1);
                return;
            }

            valtedorLogo.Source = imageSource;

            string[] arguments = Environment.GetCommandLineArgs();

            if(arguments.Length >= 1) 
            {
                string cArg = "";

                // Arguments are joined with no separator, so spaces between them are lost and only
                // the "::" markers split the fields.
                for (int idx = 0; idx < arguments.Length; ++idx)
                {
                    cArg += arguments[idx];
                }

                // Each pair of calls peels one field off the front. For "T::U::N::Q::S::600" the
                // fields become T, U, N, Q, S and reward "600". With fewer markers the chain
                // collapses: "T::U" gives sessionToken T, but before("U", "::") returns "", so
                // childUUID and every later field, reward included, end up empty.
                sessionToken = before(cArg, "::");
                cArg = after(cArg, "::");

                childUUID = before(cArg, "::");
                cArg = after(cArg, "::");

                childName = before(cArg, "::");
                cArg = after(cArg, "::");

                questionUUID = before(cArg, "::");
                cArg = after(cArg, "::");

                question = before(cArg, "::");
                cArg = after(cArg, "::");

                reward = cArg;
                                                 
                // The label shows the question from the registry, or the default one, rather than
                // the question field parsed above. childUUID is never null here because before
                // always returns a string.
                happinessQuestionLabel.Text = getHappinessQuestion(childUUID);
            }

            // Every star starts empty, matching currentRating 0.
            string noStar = AppDomain.CurrentDomain.BaseDirectory + "Images\\nostar.png";

            star1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(noStar));

            star2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(noStar));

            star3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(noStar));

            star4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(noStar));

            star5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(noStar));

            // The trophy image is loaded up front; submit_click makes it visible after a
            // successful save.
            string trophyImagePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\trophy.png";
            trophyImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(trophyImagePath));
        }

        /// <summary>
        /// Each starNclick handler fills stars 1 to N, empties the rest and sets currentRating to
        /// N, so clicking a lower star after a higher one lowers the rating. New BitmapImage
        /// objects are created from the Images folder on every click.
        /// </summary>
        private void star1click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                string path = AppDomain.CurrentDomain.BaseDirectory + "Images\\fullstar.png";
                System.Windows.Media.ImageSource fullStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
                star1.Source = fullStarLogo;

                currentRating = 1;

                string emptyStarPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\nostar.png";
                System.Windows.Media.ImageSource emptyStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(emptyStarPath));

                star2.Source = emptyStarLogo;
                star3.Source = emptyStarLogo;
                star4.Source = emptyStarLogo;
                star5.Source = emptyStarLogo;
        }

        private void star2click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                string path = AppDomain.CurrentDomain.BaseDirectory + "Images\\fullstar.png";
                System.Windows.Media.ImageSource fullStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
                star1.Source = fullStarLogo;
                star2.Source = fullStarLogo;

                string emptyStarPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\nostar.png";
                System.Windows.Media.ImageSource emptyStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(emptyStarPath));
                star3.Source = emptyStarLogo;
                star4.Source = emptyStarLogo;
                star5.Source = emptyStarLogo;

                currentRating = 2;
        }

        private void star3click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Images\\fullstar.png";
            System.Windows.Media.ImageSource fullStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
            star1.Source = fullStarLogo;
            star2.Source = fullStarLogo;
            star3.Source = fullStarLogo;

            string emptyStarPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\nostar.png";
            System.Windows.Media.ImageSource emptyStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(emptyStarPath));
            star4.Source = emptyStarLogo;
            star5.Source = emptyStarLogo;

            currentRating = 3;
        }

        private void star4click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Images\\fullstar.png";
            System.Windows.Media.ImageSource fullStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
            star1.Source = fullStarLogo;
            star2.Source = fullStarLogo;
            star3.Source = fullStarLogo;
            star4.Source = fullStarLogo;

            string emptyStarPath = AppDomain.CurrentDomain.BaseDirectory + "Images\\nostar.png";
            System.Windows.Media.ImageSource emptyStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(emptyStarPath));
            
            star5.Source = emptyStarLogo;

            currentRating = 4;

        }

        /// <summary>
        /// No star is emptied here because all five are filled.
        /// </summary>
        private void star5click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Images\\fullstar.png";
            System.Windows.Media.ImageSource fullStarLogo = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
            star1.Source = fullStarLogo;
            star2.Source = fullStarLogo;
            star3.Source = fullStarLogo;
            star4.Source = fullStarLogo;
            star5.Source = fullStarLogo;

            currentRating = 5;
        }

        /// <summary>
        /// Saving and the screen change happen only when a rating is chosen and the child key can
        /// be created or opened. Otherwise the page stays as it is, apart from the no-rating
        /// message.
        /// </summary>
        private void submit_click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (currentRating == 0)
            {
                responseMessageLabel.Visibility = System.Windows.Visibility.Visible;
                responseMessageLabel.Content = "No Rating selected";
            }
            else
            {
                // This is a relative path below either Software\Wow6432Node or Software in
                // HKEY_CURRENT_USER. CreateSubKey opens the key if it already exists and otherwise
                // creates any missing parts.
                string path = @"Galbera\ChildInfo\" + childUUID;

                // The Wow6432Node branch is taken whenever that key opens for writing, and the
                // plain Software branch only when it does not. Both branches carry the same save
                // and screen steps, so a change to one must be repeated in the other.
                Microsoft.Win32.RegistryKey wowSoftwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Wow6432Node", true);
                if (wowSoftwareKey != null)
                {
                    Microsoft.Win32.RegistryKey childKey = wowSoftwareKey.CreateSubKey(path, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (childKey != null)
                    {
                        // Both values are stored as strings: the rating as "1" to "5", and the
                        // date as day, month and four-digit year joined by dashes, taken from
                        // DateTime.Today on the local clock.
                        childKey.SetValue("HappinessQuestionResponse", currentRating.ToString());
                        DateTime myDateTime = DateTime.Today;
                        string currentDateString = myDateTime.ToString("dd-MM-yyyy");
                        childKey.SetValue("HappinessQuestionLastResponseDate", currentDateString);

                        happinessQuestionLabel.Visibility = System.Windows.Visibility.Hidden;
                        happinessQuestionLabel.IsEnabled = false;

                        // The logo and answer label are moved to fixed margins to fill the space
                        // left by the hidden question and stars.
                        valtedorLogo.Margin = new System.Windows.Thickness(292, 60, 0, 0);
                        answerHappinessQuestionLabel.Margin = new System.Windows.Thickness(211, 112, 0, 0);
                        SubmitButton.Visibility = System.Windows.Visibility.Hidden;
                        SubmitButton.IsEnabled = false;

                        star1.Visibility = System.Windows.Visibility.Hidden;
                        star2.Visibility = System.Windows.Visibility.Hidden;
                        star3.Visibility = System.Windows.Visibility.Hidden;
                        star4.Visibility = System.Windows.Visibility.Hidden;
                        star5.Visibility = System.Windows.Visibility.Hidden;

                        // This replaces any earlier "No Rating selected" text in the same label.
                        responseMessageLabel.Content = "Congratulations";
                        responseMessageLabel.Visibility = System.Windows.Visibility.Visible;

                        screentimeMessageLabel1.IsEnabled = true;
                        screentimeMessageLabel1.Content = childName + ", You have earned ";
                        screentimeMessageLabel1.Visibility = System.Windows.Visibility.Visible;

                        screentimeMessageLabel2.IsEnabled = true;
                        // The reward is divided by 60 with integer truncation, so "600" gives 10
                        // and "90" gives 1. Empty or non-numeric text counts as 0.
                        int rewardInMinutes;
                        int.TryParse(reward, out rewardInMinutes);
                        rewardInMinutes = rewardInMinutes / 60;
                        // The minute count is put in front of the label's existing content, which
                        // stays as the rest of the sentence. The submit button is hidden and
                        // disabled above, so this prefix is added only once.
                        screentimeMessageLabel2.Content = rewardInMinutes.ToString() + screentimeMessageLabel2.Content;
                        screentimeMessageLabel2.Visibility = System.Windows.Visibility.Visible;

                        screentimeMessageLabel3.IsEnabled = true;
                        screentimeMessageLabel3.Visibility = System.Windows.Visibility.Visible;

                        trophyImage.IsEnabled = true;
                        trophyImage.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                    if (softwareKey != null)
                    {
                        // Same steps as the branch above, writing under HKEY_CURRENT_USER\Software
                        // instead.
                        Microsoft.Win32.RegistryKey childKey = softwareKey.CreateSubKey(path, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        if (childKey != null)
                        {
                            childKey.SetValue("HappinessQuestionResponse", currentRating.ToString());
                            DateTime myDateTime = DateTime.Today;
                            string currentDateString = myDateTime.ToString("dd-MM-yyyy");
                            childKey.SetValue("HappinessQuestionLastResponseDate", currentDateString);

                            happinessQuestionLabel.Visibility = System.Windows.Visibility.Hidden;
                            happinessQuestionLabel.IsEnabled = false;

                            valtedorLogo.Margin = new System.Windows.Thickness(292, 60, 0, 0);
                            answerHappinessQuestionLabel.Margin = new System.Windows.Thickness(211, 112, 0, 0);
                            SubmitButton.Visibility = System.Windows.Visibility.Hidden;
                            SubmitButton.IsEnabled = false;

                            star1.Visibility = System.Windows.Visibility.Hidden;
                            star2.Visibility = System.Windows.Visibility.Hidden;
                            star3.Visibility = System.Windows.Visibility.Hidden;
                            star4.Visibility = System.Windows.Visibility.Hidden;
                            star5.Visibility = System.Windows.Visibility.Hidden;

                            responseMessageLabel.Content = "Congratulations";
                            responseMessageLabel.Visibility = System.Windows.Visibility.Visible;

                            screentimeMessageLabel1.IsEnabled = true;
                            screentimeMessageLabel1.Content = childName + ", You have earned ";
                            screentimeMessageLabel1.Visibility = System.Windows.Visibility.Visible;

                            screentimeMessageLabel2.IsEnabled = true;
                            int rewardInMinutes;
                            int.TryParse(reward, out rewardInMinutes);
                            rewardInMinutes = rewardInMinutes / 60;
                            screentimeMessageLabel2.Content = rewardInMinutes.ToString() + screentimeMessageLabel2.Content;
                            screentimeMessageLabel2.Visibility = System.Windows.Visibility.Visible;

                            screentimeMessageLabel3.IsEnabled = true;
                            screentimeMessageLabel3.Visibility = System.Windows.Visibility.Visible;

                            trophyImage.IsEnabled = true;
                            trophyImage.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
        }
    }
}
