/*
 * Runs a lemonade-stand business game on the XNA Game loop, with one string field, stage, acting
 * as the state machine: Update moves it on from gamepad input and Draw renders the matching
 * screen. Play goes from two splash screens to START, where a controller claims the game and a
 * storage device is chosen asynchronously, then to the main menu, company-name setup and a
 * repeating cycle of Budget planning, a timed Day, an end-of-day summary and an overall balance
 * chart. Day data live in the dayNumber array, where each day's closing balance seeds the next
 * day's starting balance, and SetupWeather rolls weather and stock costs for the whole run up
 * front. Trial-mode checks stop play after day ten and offer the Marketplace, while pause and
 * purchase or profile overlays suspend stage logic. At the end of a full run the final balance is
 * inserted into a ten-entry high-score table saved as XML in the storage container.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Lemonade_Ltd._360
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        #region declarations
        /// <summary>
        /// Back buffer size in pixels, applied in Initialize; every hard-coded screen position in
        /// Draw assumes this 1280 by 720 layout.
        /// </summary>
        private const int iWidth = 1280;
        private const int iHeight = 720;
        /// <summary>
        /// Thirty-one day slots: index 0 only carries the starting capital into day 1, so play runs
        /// on indices 1 to 30 and the final score is read from index 30.
        /// </summary>
        private const int numberOfDays = 31;
        /// <summary>
        /// Number of Update frames a trading day lasts; the Day stage adds one to clock per frame
        /// and leaves for the report when clock reaches this, and Draw shows clock times two as
        /// minutes after nine, so the last frame shows 16:58.
        /// </summary>
        private const int dayLength = 240;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        bool bFullScreen = false;
        /// <summary>
        /// Per-day plans and results, indexed by day number; currentDay selects the entry being
        /// planned, played or reported.
        /// </summary>
        day[] dayNumber;
        /// <summary>
        /// Current screen; Update and Draw both branch on exact string comparisons, so a value that
        /// matches no branch gets no input handling and only the backdrop is drawn.
        /// </summary>
        string stage;
        /// <summary>
        /// prevGamePadState keeps the previous frame's pad so that each button check fires only on
        /// the press edge, not for as long as the button is held.
        /// </summary>
        GamePadState gamePadState, prevGamePadState;
        /// <summary>
        /// currentDay starts at 1 because day 0 is the balance seed; numberOfInitials is the number
        /// of slots in the company name.
        /// </summary>
        int currentDay = 1, numberOfInitials = 16;
        string currency = "$";
        /// <summary>
        /// Opening bank balance written into day 0 in Initialize; like every amount passed to
        /// FormatFinance it is counted in hundredths of the displayed currency unit.
        /// </summary>
        int startingCapital = 200;
        /// <summary>
        /// Text blocks rebuilt every frame by the Budget and EndOfDayReport stages and drawn on the
        /// left and right halves of the portfolio sprite.
        /// </summary>
        string dailyPortfolioPlanningText = " ";
        string dailyFinancialReportText = " ";
        /// <summary>
        /// Drawn verbatim on the Help screen; the line breaks are embedded because
        /// SpriteBatch.DrawString does no wrapping of its own.
        /// </summary>
        string helpScreenText = "The aim of the game is to make as much money as possible in 30 days." +
            "\nThis is achieved by selling glasses of lemonade.\n"
            + "\nEach day you are faced with the task of deciding:"
            + "\n - what price to sell your lemonade for\n - how many glasses you will make\n - how many signs you will produce to advertise your product"
            + "\n\nFinding the perfect balance of these three factors is the key"
            + "\nto producing the maximum amount of profit but is made more"
            + "\ndifficult by uncontrollable changing weather conditions. "
            + "\n\nIn order to help you try to assess the demand for lemonade each day, you"
            + "\nare provided with a weather forecast. However it is not always accurate."
            + "\n\nWhilst nicer days create a greater demand for lemonade, they also mean"
            + "\nthat lemonade will be more expensive for you to purchase the following day"
            + "\nas shops have low stocks.";
        /// <summary>
        /// Value column of the planning sheet, padded with spaces so the digits line up; the
        /// selected row's value is wrapped in angle brackets.
        /// </summary>
        string numberOfSignsEntry = " ", pricePerGlassEntry = " ", numberOfGlassesToMakeEntry = " ";
        /// <summary>
        /// graphDot holds one chart marker per day for the Overall Report screen.
        /// </summary>
        GameObject field, lemonadeDesk, dailyPortfolio, overallReport, gameSetupScreen, initialSelector; GameObject[] graphDot;
        GameObject mainMenu; GameObject[] lemonadeGlass;
        Random random = new Random();
        /// <summary>
        /// mainMenuSelection is the highlighted item, 0 to 3; the timer counts frames since the
        /// last cursor move and also times the pause after a choice.
        /// </summary>
        int mainMenuSelection = 0, mainMenuSelectionTimer = 0;
        /// <summary>
        /// selectionMade holds the main menu for 30 frames after A, so the chosen item shows its
        /// empty glass before the stage changes.
        /// </summary>
        bool selectionMade = false, gamePaused = false;
        HighScoreTable data;
        SpriteFont portfolioFont, titleFont, smallFont;
        /// <summary>
        /// planningSelection picks the Budget row being edited: 0 signs, 1 price, 2 glasses; the
        /// timer paces stick repeats on that sheet.
        /// </summary>
        int planningSelection = 0, planningSelectionTimer = 0;
        /// <summary>
        /// Left at its default value, PlayerIndex.One, until a controller presses Start on the
        /// START screen.
        /// </summary>
        PlayerIndex controllingPlayer;
        Initial[] companyNameInitial;
        int initialSelection = 0, initialSelectionTimer = 0;
        string companyName;
        /// <summary>
        /// White with alpha 200, used to draw glasses and menu markers partly see-through.
        /// </summary>
        Color colorTransparent = new Color(255, 255, 255, 200);
        /// <summary>
        /// screenTimer times the two splash screens, exitTimer the trial exit screen and clock the
        /// trading day; topBankBalance is the rounded ceiling of the balance chart.
        /// </summary>
        int screenTimer = 0, exitTimer = 0, topBankBalance = 0, clock = 0;
        /// <summary>
        /// Kept as a float so the sell-down during the day is fractional; glass sprites with an
        /// index below it stay visible.
        /// </summary>
        float numberOfRemainingGlasses = 0;

        /// <summary>
        /// Storage device chosen through the Guide; GetDevice fills it asynchronously, and the save
        /// and load methods check it is present and connected before each use.
        /// </summary>
        StorageDevice device = null;
        /// <summary>
        /// Raised by GetDevice when the selector finishes and by the second splash screen; the
        /// START stage acts on it once the Guide is hidden and the device is connected.
        /// </summary>
        bool GameSaveRequested = false;
        string containerName = "Lem_Ltd_360";
        public readonly string HighScoresFilename = "highscores.1st";
        /// <summary>
        /// Passed as the async state object of each selector call.
        /// </summary>
        object stateobj = null;
        SoundEffect soundEffect;
        string soundName = "CLICK10B1";
        /// <summary>
        /// Two instances of one click sound: the louder plays on confirming presses, the quieter on
        /// cursor and value steps.
        /// </summary>
        SoundEffectInstance clickInstanceLoud, clickInstanceQuiet;
        Song lemonadeLtdSoundtrack;
        /// <summary>
        /// Frames left before the soundtrack is started again; zero means start it on the next
        /// frame in which the game controls the media player.
        /// </summary>
        int soundtrackTimer = 0;
        string soundtrackName = "LemonadeLtdSoundtrack";
        /// <summary>
        /// Toggled with X on the pause screen and applied by the music block at the top of Update.
        /// </summary>
        bool musicWanted = true;
        /// <summary>
        /// While set, Update handles only B to dismiss and Draw adds a message overlay;
        /// purchaseNotAllowedState picks the message, 0 for a purchase refused to the current
        /// profile and 1 for a missing signed-in profile.
        /// </summary>
        bool purchaseNotAllowed = false;
        int purchaseNotAllowedState = 0;
        /// <summary>
        /// Set before each OpenContainer attempt and cleared if it throws, so the following check
        /// knows whether the container can be used.
        /// </summary>
        bool storageDeviceSelected = false;
        #endregion

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // The GamerServicesComponent has to be registered for Gamer.SignedInGamers and the
            // Guide calls used throughout Update to work.
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            #region graphics & data setup
            // ApplyChanges makes the preferred size and windowed mode take effect before any
            // content is loaded.
            graphics.PreferredBackBufferWidth = iWidth;
            graphics.PreferredBackBufferHeight = iHeight;
            graphics.IsFullScreen = bFullScreen;
            graphics.ApplyChanges();

            // Every day object is created before SetupWeather, which writes into all of them.
            dayNumber = new day[numberOfDays];
            for (int i = 0; i < numberOfDays; i++) { dayNumber[i] = new day(); }
            SetupWeather();

            // Each of the 16 name slots starts from a fixed value, and makeInitial runs right
            // after so the slot's initial string is ready for the Game Setup screen before the
            // player edits it.
            companyNameInitial = new Initial[numberOfInitials];
            for (int i = 0; i < numberOfInitials; i++)
            {
                companyNameInitial[i] = new Initial();
                switch (i)
                {
                    case 0: companyNameInitial[i].initialValue = 4; break;
                    case 1: companyNameInitial[i].initialValue = 4; break;
                    case 2: companyNameInitial[i].initialValue = 16; break;
                    case 3: companyNameInitial[i].initialValue = 35; break;
                    case 4: companyNameInitial[i].initialValue = 43; break;
                    case 5: companyNameInitial[i].initialValue = 45; break;
                    case 6: companyNameInitial[i].initialValue = 44; break;
                    case 7: companyNameInitial[i].initialValue = 31; break;
                    case 8: companyNameInitial[i].initialValue = 34; break;
                    case 9: companyNameInitial[i].initialValue = 35; break;
                    case 10: companyNameInitial[i].initialValue = 0; break;
                    case 11: companyNameInitial[i].initialValue = 16; break;
                    case 12: companyNameInitial[i].initialValue = 50; break;
                    case 13: companyNameInitial[i].initialValue = 34; break;
                    case 14: companyNameInitial[i].initialValue = 4; break;
                    case 15: companyNameInitial[i].initialValue = 4; break;
                }
                companyNameInitial[i].makeInitial();
            }

            // Day 0 is never played; its balance becomes day 1's starting balance in the Budget
            // stage.
            dayNumber[0].bankBalance = startingCapital;
            #endregion
            // base.Initialize initialises the registered components and then calls LoadContent, so
            // the day and name arrays already exist when sprites are set up.
            base.Initialize();
        }
        /// <summary>
        /// Rolls fresh random weather for all 31 days and derives the values that depend on it. It
        /// runs at startup, on Game Setup, and whenever a run ends or is abandoned, so each new
        /// game gets new weather.
        /// </summary>
        public void SetupWeather()
        {
            for (int i = 0; i < numberOfDays; i++)
            {
                //weather between 0 and <21
                dayNumber[i].weather = random.Next(21);
                // weatherFactor is zero when weather is 0 and grows with the weather value.
                dayNumber[i].weatherFactor = dayNumber[i].weather / 10 * (float)Math.Pow((dayNumber[i].weather / 1.5f), 1.2f);
                // The forecast picture index, 0 to 5, is drawn independently of the day's weather
                // roll.
                dayNumber[i].weatherForecastNumber = random.Next(0, 6);
                // BeginDay runs before costPerGlass is assigned, so the value set on the next line
                // is the one that stands for days 1 onward.
                dayNumber[i].BeginDay();
                // Stock cost follows the previous day's weather: weather 0 gives (int)(5 ×
                // 0.5^0.6) = 3, weather 10 gives (int)(5 × 10.5^0.6) = 20 and weather 20 gives 30,
                // so a hot day makes the next day's glasses dearer.
                if (i > 0) { dayNumber[i].costPerGlass = (int)(5 * Math.Pow(dayNumber[i - 1].weather + 0.5, 0.6)); }
            }
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            #region sprites & sound
            // Sounds go through a separately created ContentManager rooted at Content, while
            // sprites and fonts use the game's own Content manager.
            ContentManager content = new ContentManager(Services, "Content\\");

            soundEffect = content.Load<SoundEffect>("Sounds\\" + soundName);
            clickInstanceLoud = soundEffect.CreateInstance();
            clickInstanceLoud.Volume = 0.1f;
            clickInstanceQuiet = soundEffect.CreateInstance();
            clickInstanceQuiet.Volume = 0.05f;

            // The song is only loaded here; the music block in Update starts and restarts it.
            lemonadeLtdSoundtrack = content.Load<Song>("Sounds\\" + soundtrackName);

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Backdrops and panels are loaded once here and drawn from Draw on every frame of
            // their stage.
            field = new GameObject(Content.Load<Texture2D>(@"Sprites\Field"));
            lemonadeDesk = new GameObject(Content.Load<Texture2D>(@"Sprites\Lemonade_Desk"));
            dailyPortfolio = new GameObject(Content.Load<Texture2D>(@"Sprites\Daily_Portfolio"));
            overallReport = new GameObject(Content.Load<Texture2D>(@"Sprites\Overall_Portfolio"));
            gameSetupScreen = new GameObject(Content.Load<Texture2D>(@"Sprites\Game_Setup"));
            initialSelector = new GameObject(Content.Load<Texture2D>(@"Sprites\InitialSelector"));
            // One slot more than there are days, but only the first 31 are filled below and read
            // by the chart.
            graphDot = new GameObject[numberOfDays + 1];
            mainMenu = new GameObject(Content.Load<Texture2D>(@"Sprites\MainMenu"));
            // One sprite per glass, matching the 100-glass limit of the Budget screen, laid out as
            // five rows of twenty from x 141 with 48-pixel columns and 45-pixel rows; for example
            // glass 47 lands in row 2, column 7, at (477, 386).
            lemonadeGlass = new GameObject[100];
            for (int i = 0; i < 100; i++)
            {
                lemonadeGlass[i] = new GameObject(Content.Load<Texture2D>(@"Sprites\smallerlemonadefull"));
                if (i < 20)
                { lemonadeGlass[i].position = new Vector2(141 + 48 * i, 296); }
                else if (i < 40)
                { lemonadeGlass[i].position = new Vector2(141 + 48 * (i - 20), 341); }
                else if (i < 60)
                { lemonadeGlass[i].position = new Vector2(141 + 48 * (i - 40), 386); }
                else if (i < 80)
                { lemonadeGlass[i].position = new Vector2(141 + 48 * (i - 60), 431); }
                else if (i < 100)
                { lemonadeGlass[i].position = new Vector2(141 + 48 * (i - 80), 476); }
            }

            for (int i = 0; i < numberOfDays; i++)
            {
                graphDot[i] = new GameObject(Content.Load<Texture2D>(@"Sprites\RedDot"));
            }

            portfolioFont = Content.Load<SpriteFont>(@"Fonts\PortfolioFont");
            titleFont = Content.Load<SpriteFont>(@"Fonts\TitleFont");
            smallFont = Content.Load<SpriteFont>(@"Fonts\SmallFont");
            #endregion

            // Play begins on the first splash screen; from here Update drives every stage change.
            stage = "SolnoRaPresents";
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Opens the save container only to build the full high-score file path, disposes it, and
        /// returns null when no connected device has been chosen.
        /// </summary>
        public string fullpath()
        {
            if (device != null && device.IsConnected)
            {
                // Open a storage container.
                StorageContainer container =
                device.OpenContainer(containerName);
                // Get the path of the save game.
                string filename = Path.Combine(container.Path, HighScoresFilename);
                // Dispose the container, to commit .
                container.Dispose();
                return filename;
            }
            else { return null; }
        }

        #region purchase check
        /// <summary>
        /// Returns true only when the player has a signed-in profile, that profile is signed in to
        /// Xbox Live, and it is allowed to purchase content; Update uses it both to clear the
        /// purchase overlay and before opening the Marketplace.
        /// </summary>
        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            // can't buy anything over the net if there's no signed-in gamer
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
            {
                return false;
            }

            // if the signed-in gamer isn't signed in to live, then they're not
            // going to be able to connect to the marketplace

            if (!gamer.IsSignedInToLive)
            {
                return false;
            }

            // if not allowed to do downloads in general,
            // there's no way this user is going to be able to buy content
            if (!gamer.Privileges.AllowPurchaseContent)
            {
                return false;
            }

            // ok, they should be able to make the purchase
            return true;
        }
        #endregion

        #region devices
        /// <summary>
        /// Set the device we'll use to save our data.
        /// When this asynchronous process completes, GameSaveRequested will
        /// be set to true; that will trigger a save or load operation.
        /// </summary>
        private void GetDevice(IAsyncResult result)
        {
            // Runs as the selector's completion callback; the device returned here is then checked
            // for connection by the START stage before the container is opened.
            device = Guide.EndShowStorageDeviceSelector(result);
            GameSaveRequested = true;
        }
        #endregion

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            #region signed in?
            // The profile is re-read every frame, so losing it anywhere past the START screen
            // sends the game back to START with the profile-required overlay.
            SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];
            if (gamer == null && stage != "SolnoRaPresents" && stage != "LemonadeLtdScreen" && stage != "START")
            {
                //player logged out?
                stage = "START";
                // State 1 selects the profile-required message; B clears the overlay and leaves
                // the player on START.
                purchaseNotAllowed = true;
                purchaseNotAllowedState = 1;
            }
            #endregion

            #region music
            // The song is started whenever the countdown is at zero, and each start sets it to
            // 10000 frames, which is the spacing between restarts while the game has control.
            if (MediaPlayer.GameHasControl && soundtrackTimer == 0 && musicWanted)
            {
                MediaPlayer.Play(lemonadeLtdSoundtrack);
                soundtrackTimer = 10000;
            }
            else if (!musicWanted && MediaPlayer.GameHasControl) { MediaPlayer.Stop(); }
            if (musicWanted && MediaPlayer.GameHasControl) { soundtrackTimer--; }
            // Zeroing the timer whenever the game lacks control or music is off makes the song
            // start on the first frame both conditions return.
            if (!MediaPlayer.GameHasControl || !musicWanted) { soundtrackTimer = 0; }
            #endregion

            #region game pad check
            // Only controllingPlayer's pad drives input; other controllers are polled only on the
            // START screen.
            gamePadState = GamePad.GetState(controllingPlayer);
            #endregion

            #region force game pause
            // Start toggles pause only in the four in-game stages; menus, splash and trial screens
            // ignore it.
            if (gamePadState.IsButtonDown(Buttons.Start) && !prevGamePadState.IsButtonDown(Buttons.Start))
            {
                if (stage == "Budget" || stage == "EndOfDayReport" || stage == "Overall Report" || stage == "Day")
                {
                    if (gamePaused == false)
                    {
                        clickInstanceLoud.Play();
                        gamePaused = true;
                    }
                    else if (gamePaused == true)
                    {
                        clickInstanceLoud.Play();
                        gamePaused = false;
                    }
                }
            }
            #endregion

            #region purchase
            // Checked every frame, so the purchase overlay also clears itself once the current
            // profile becomes able to buy, without B being pressed.
            if (CanPlayerBuyGame(controllingPlayer)) { purchaseNotAllowed = false; }
            #endregion

            // Stage logic runs only with no overlay up; the branches at the end handle the
            // overlays' own buttons, and the purchase overlay takes priority over pause.
            if (!gamePaused && !purchaseNotAllowed)
            {
                #region startup screen & data setup
                if (stage == "SolnoRaPresents")
                {
                    // Each splash screen ends after 300 frames or on a fresh A press.
                    if (screenTimer > 300 || gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                    { stage = "LemonadeLtdScreen"; screenTimer = 0; }
                    screenTimer++;
                }
                else if (stage == "LemonadeLtdScreen")
                {
                    if (screenTimer > 300 || gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                    { GameSaveRequested = true; stage = "START"; screenTimer = 0; }
                    screenTimer++;
                }
                else if (stage == "START")
                {
                    #region Checking for Storage Container
                    // Players One to Four are polled, and whoever presses Start becomes
                    // controllingPlayer. The edge test uses prevGamePadState, which was read from
                    // the controller in charge before this frame.
                    for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                    {
                        // Check for the Start button only
                        if (GamePad.GetState(player).Buttons.Start == ButtonState.Pressed &&
                            !prevGamePadState.IsButtonDown(Buttons.Start))
                        {
                            // The loop has no break, so if several pads newly press Start in the
                            // same frame the highest-numbered one ends up controlling.
                            controllingPlayer = player;

                            // Get the gamer that the device has been associated with.
                            gamer = Gamer.SignedInGamers[controllingPlayer];

                            if (gamer != null)
                            { 
                                clickInstanceLoud.Play();

                                // Start the process of selecting the device to read from/write to.
                                GameSaveRequested = false;
                                stateobj = "GetDevice for Player One";
                                // The selector runs asynchronously while the Guide is visible;
                                // GetDevice raises GameSaveRequested when it finishes, and the
                                // check below waits for the Guide to close.
                                Guide.BeginShowStorageDeviceSelector(controllingPlayer,
                                    new AsyncCallback(GetDevice), stateobj);
                            }
                            else
                            {
                                clickInstanceLoud.Play();
                                // Pressing Start without a profile shows the profile-required
                                // overlay, which B dismisses back to this screen.
                                purchaseNotAllowed = true;
                                purchaseNotAllowedState = 1;
                            }
                        }
                    }
                    // Check if a device has been selected

                    if (GameSaveRequested && !Guide.IsVisible && device != null && device.IsConnected)
                    {
                        // Get the gamer that the device has been associated with.
                        gamer = Gamer.SignedInGamers[controllingPlayer];

                        if (gamer != null)
                        {
                            // Open a storage container.
                            StorageContainer container=null;
                            storageDeviceSelected = true;
                            // OpenContainer is guarded because it can throw; on an exception the
                            // flag is cleared and the game goes back to waiting on START.
                            try
                            {
                                container = device.OpenContainer(containerName);
                            }
                            catch { storageDeviceSelected = false; }
                            if (storageDeviceSelected && container != null)
                            {
                                string filename = Path.Combine(container.Path, HighScoresFilename);
                                // Check to see whether the save exists, create default if not.
                                if (!File.Exists(filename))
                                {
                                    // A missing file gets a default ten-entry table; the container
                                    // is disposed first because SaveHighScores opens the same
                                    // container itself.
                                    data = new HighScoreTable(10);

                                    // Dispose the container, to commit high score data.
                                    container.Dispose();
                                    SaveHighScores(data);

            
                                }
                                else
                                {
                                    //same Dispose the container, to commit high score data.
                                    container.Dispose();
                                }

                                // Each successful pass reaches the main menu, whether or not a
                                // table had to be created.
                                GameSaveRequested = false; stage = "Main Menu";
                            }
                            else { GameSaveRequested = false; stage = "START"; }
                        }
                    }
                }
                #endregion
                #endregion
                #region menus
                else
                {
                    if (stage == "Main Menu")
                    {
                        // The timer runs every frame, so it both paces stick repeats and times the
                        // 30-frame delay after a choice.
                        mainMenuSelectionTimer++;
                        // B leaves to START and clears the save request, so the player has to
                        // press Start again and pick a device.
                        if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { 
                            clickInstanceLoud.Play();
                            GameSaveRequested = false; stage = "START"; 
                        }
                        if (selectionMade == false)
                        {
                            if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                            {
                                clickInstanceLoud.Play();
                                // Every valid item is confirmed the same way; the actual stage
                                // change waits for the delay below.
                                switch (mainMenuSelection)
                                {
                                    case 0: selectionMade = true; mainMenuSelectionTimer = 0; break;
                                    case 1: selectionMade = true; mainMenuSelectionTimer = 0; break;
                                    case 2: selectionMade = true; mainMenuSelectionTimer = 0; break;
                                    case 3: selectionMade = true; mainMenuSelectionTimer = 0; break;
                                    default: break;
                                }
                            }
                            // Repeat speed scales with tilt: the wait is (int)(20 × (1.25 − y²))
                            // frames, so a light push of 0.1 needs more than 24 frames and full
                            // tilt more than 5. Pushing down moves the cursor down the list.
                            if (gamePadState.ThumbSticks.Left.Y < -0.1)
                            {
                                if (mainMenuSelectionTimer > (int)(20 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.Y, 2))))
                                {
                                    clickInstanceQuiet.Play();
                                    mainMenuSelection++; mainMenuSelectionTimer = 0;
                                }
                            }
                            if (gamePadState.ThumbSticks.Left.Y > 0.1)
                            {
                                if (mainMenuSelectionTimer > (int)(20 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.Y, 2))))
                                {
                                    clickInstanceQuiet.Play();
                                    mainMenuSelection--; mainMenuSelectionTimer = 0;
                                }
                            }
                            // The cursor wraps between the first and last of the four items.
                            if (mainMenuSelection > 3) { mainMenuSelection = 0; }
                            else if (mainMenuSelection < 0) { mainMenuSelection = 3; }
                        }
                        // After 30 frames the chosen item opens; Begin Game sends trial players to
                        // the trial notice first.
                        if (selectionMade && mainMenuSelectionTimer > 30) {
                            switch (mainMenuSelection)
                            {
                                case 0: if (!Guide.IsTrialMode) { stage = "Game Setup"; }
                                    else { stage = "TrialBegin"; }
                                    selectionMade = false; mainMenuSelectionTimer = 0; break;
                                case 1: stage = "Help"; selectionMade = false; mainMenuSelectionTimer = 0; break;
                                case 2: stage = "Highscores"; selectionMade = false; mainMenuSelectionTimer = 0; break;
                                case 3: stage = "Exit"; selectionMade = false; mainMenuSelectionTimer = 0; break;
                                default: break;
                            }
                        }
                    }
                    else if (stage == "Help")
                    { if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { stage = "Main Menu"; clickInstanceLoud.Play(); } }
                    else if (stage == "Highscores")
                    { if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { stage = "Main Menu"; clickInstanceLoud.Play(); } }
                    else if (stage == "Exit")
                    {
                        if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { stage = "Main Menu"; clickInstanceLoud.Play(); }
                        else if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        {
                            // Full-version players exit at once; trial players get the trial exit
                            // screen, whose timer starts from zero here.
                            if (!Guide.IsTrialMode)
                            { clickInstanceLoud.Play(); this.Exit(); }
                            else { exitTimer = 0; stage = "TrialExit"; clickInstanceLoud.Play();}
                        }
                    }
                    else if (stage == "Game Setup")
                    {
                        initialSelectionTimer++;
                        if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        {
                            // The company name is the 16 initial strings joined in slot order.
                            companyName = companyNameInitial[0].initial;
                            for (int i = 1; i < numberOfInitials; i++)
                            { companyName += companyNameInitial[i].initial; }
                            stage = "Budget";
                            clickInstanceLoud.Play();
                            // A new run starts at day 1 with signs, price and glasses cleared on
                            // every day.
                            currentDay = 1;
                            for (int i = 0; i < numberOfDays; i++)
                            {
                                dayNumber[i].numberOfGlassesMade = 0;
                                dayNumber[i].numberOfSigns = 0;
                                dayNumber[i].pricePerGlass = 0;
                                // SetupWeather rerolls all days, so the weather for the run is
                                // fixed from this point.
                                SetupWeather();
                            }
                        }
                        else if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { stage = "Main Menu"; clickInstanceLoud.Play(); }
                        // Horizontal tilt moves the cursor between name slots with a 30-based
                        // repeat delay; the Clamp below stops it at the ends rather than wrapping.
                        if (gamePadState.ThumbSticks.Left.X < -0.1)
                        {
                            if (initialSelectionTimer > (int)(30 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.X, 2))))
                            { clickInstanceQuiet.Play(); initialSelection--; initialSelectionTimer = 0; }
                        }
                        if (gamePadState.ThumbSticks.Left.X > 0.1)
                        {
                            if (initialSelectionTimer > (int)(30 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.X, 2))))
                            { clickInstanceQuiet.Play(); initialSelection++; initialSelectionTimer = 0; }
                        }
                        initialSelection = MathHelper.Clamp(initialSelection, 0, numberOfInitials - 1);
                        // Vertical tilt steps the selected slot's value, pushing down increases
                        // it, and makeInitial runs after each step so the shown initial follows
                        // the value.
                        if (gamePadState.ThumbSticks.Left.Y < -0.1)
                        {
                            if (initialSelectionTimer > (int)(20 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.Y, 2))))
                            { clickInstanceQuiet.Play(); companyNameInitial[initialSelection].initialValue++; companyNameInitial[initialSelection].makeInitial(); initialSelectionTimer = 0; }
                        }
                        if (gamePadState.ThumbSticks.Left.Y > 0.1)
                        {
                            if (initialSelectionTimer > (int)(20 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.Y, 2))))
                            { clickInstanceQuiet.Play(); companyNameInitial[initialSelection].initialValue--; companyNameInitial[initialSelection].makeInitial(); initialSelectionTimer = 0; }
                        }
                    }
                    else if (stage == "Budget")
                    {
                        // A starts the trading day with the plan as it stands; clock restarts from
                        // zero for the Day stage.
                        if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        { stage = "Day"; clickInstanceLoud.Play(); clock = 0; }
                        planningSelectionTimer++;
                        // Rebuilt every frame from currentDay's forecast and costs, so the sheet
                        // always matches the day being planned.
                        dailyPortfolioPlanningText = "       PLANNING\n\nWeather Forecast:\n              " + dayNumber[currentDay].weatherForecast + "\nCost per Glass:  " + FormatFinance(dayNumber[currentDay].costPerGlass, 1, false) + "\nCost per Sign:   " + FormatFinance(dayNumber[currentDay].costPerSign, 1, false)
                            + "\n\nNumber of Signs:\nPrice per Glass:\nNumber of Glasses to\n           Make:";
                        // Tilts past 0.5 vertically move between the three rows, wrapping, at most
                        // once every 21 frames; smaller horizontal tilts change the selected
                        // value, and only one of these applies per frame.
                        if (gamePadState.ThumbSticks.Left.Y < -0.5 && planningSelectionTimer > 20)
                        {
                            clickInstanceQuiet.Play();
                            planningSelection++; planningSelectionTimer = 0; if (planningSelection > 2) { planningSelection = 0; }
                        }
                        else if (gamePadState.ThumbSticks.Left.Y > 0.5 && planningSelectionTimer > 20)
                        {
                            clickInstanceQuiet.Play();
                            planningSelection--; planningSelectionTimer = 0; if (planningSelection < 0) { planningSelection = 2; }
                        }
                        else if (gamePadState.ThumbSticks.Left.X > 0.1)
                        {
                            // Value repeat delay is (int)(10 × (1.25 − x²)) frames: full tilt
                            // allows a step every third frame, while a 0.5 tilt needs more than
                            // 10.
                            if (planningSelectionTimer > (int)(10 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.X, 2))))
                            {
                                switch (planningSelection)
                                {
                                    // Another sign is refused once the balance before profit could
                                    // not cover one more sign or ten are already planned; the
                                    // timer resets only on a real change, so a refused push is
                                    // re-checked every frame.
                                    case 0: if ((dayNumber[currentDay].bankBalanceBeforeProfit - dayNumber[currentDay].costPerSign < 0)
                                    || (dayNumber[currentDay].numberOfSigns >= 10))
                                        { } else { clickInstanceQuiet.Play(); dayNumber[currentDay].numberOfSigns++; planningSelectionTimer = 0; }
                                        dayNumber[currentDay].numberOfSigns = MathHelper.Clamp(dayNumber[currentDay].numberOfSigns, 0, 10);
                                        break;
                                    // Price per glass runs from 0 to 100 hundredths in single
                                    // steps, shown by FormatFinance as $0.00 to $1.00.
                                    case 1: if ((dayNumber[currentDay].pricePerGlass >= 100))
                                        { } else { clickInstanceQuiet.Play(); dayNumber[currentDay].pricePerGlass++; planningSelectionTimer = 0; }
                                        dayNumber[currentDay].pricePerGlass = MathHelper.Clamp(dayNumber[currentDay].pricePerGlass, 0, 100);
                                        break;
                                    // Glasses are capped at 100, the number of glass sprites, and
                                    // refused once the balance before profit cannot cover one more
                                    // glass at today's cost.
                                    case 2: if ((dayNumber[currentDay].bankBalanceBeforeProfit - dayNumber[currentDay].costPerGlass < 0)
                                    || (dayNumber[currentDay].numberOfGlassesMade >= 100))
                                        { } else { clickInstanceQuiet.Play(); dayNumber[currentDay].numberOfGlassesMade++; planningSelectionTimer = 0; }
                                        dayNumber[currentDay].numberOfGlassesMade = MathHelper.Clamp(dayNumber[currentDay].numberOfGlassesMade, 0, 100);
                                        break;
                                    default: break;
                                }
                            }
                        }
                        else if (gamePadState.ThumbSticks.Left.X < -0.1)
                        {
                            if (planningSelectionTimer > (int)(10 * (1.25 - Math.Pow(gamePadState.ThumbSticks.Left.X, 2))))
                            {
                                switch (planningSelection)
                                {
                                    // Decreases stop at zero; the Clamp after each case also keeps
                                    // the value within range.
                                    case 0: if (dayNumber[currentDay].numberOfSigns <= 0) { }
                                        else { clickInstanceQuiet.Play(); dayNumber[currentDay].numberOfSigns--; planningSelectionTimer = 0; }
                                        dayNumber[currentDay].numberOfSigns = MathHelper.Clamp(dayNumber[currentDay].numberOfSigns, 0, 10);
                                        break;
                                    case 1: if (dayNumber[currentDay].pricePerGlass <= 0)
                                        { } 
                                        else { clickInstanceQuiet.Play(); dayNumber[currentDay].pricePerGlass--; planningSelectionTimer = 0; }
                                        dayNumber[currentDay].pricePerGlass = MathHelper.Clamp(dayNumber[currentDay].pricePerGlass, 0, 100);
                                        break;
                                    case 2: if (dayNumber[currentDay].numberOfGlassesMade <= 0) { }
                                            else { clickInstanceQuiet.Play(); dayNumber[currentDay].numberOfGlassesMade--; planningSelectionTimer = 0; }
                                        dayNumber[currentDay].numberOfGlassesMade = MathHelper.Clamp(dayNumber[currentDay].numberOfGlassesMade, 0, 100);
                                        break;
                                    default: break;
                                }
                            }
                        }
                        // Builds the three value strings with fixed-width padding so they line up
                        // in one column; the selected row gets < and > around its value, and Draw
                        // colours it red.
                        if (planningSelection == 0)
                        {
                            numberOfSignsEntry = "< ";
                            if (dayNumber[currentDay].numberOfSigns < 10) { numberOfSignsEntry += " "; }
                            numberOfSignsEntry += dayNumber[currentDay].numberOfSigns + "  >";
                            pricePerGlassEntry = " " + FormatFinance(dayNumber[currentDay].pricePerGlass, 1, false);
                            numberOfGlassesToMakeEntry = "  ";
                            if (dayNumber[currentDay].numberOfGlassesMade.ToString().Length < 2) { numberOfGlassesToMakeEntry += " "; }
                            numberOfGlassesToMakeEntry += dayNumber[currentDay].numberOfGlassesMade;
                        }
                        else if (planningSelection == 1)
                        {
                            // Values under 10 get an extra leading space to line up with two-digit
                            // values.
                            if (dayNumber[currentDay].numberOfSigns < 10) { numberOfSignsEntry = "   "; }
                            else { numberOfSignsEntry = "  "; }
                            numberOfSignsEntry += dayNumber[currentDay].numberOfSigns + "   ";
                            pricePerGlassEntry = "<" + FormatFinance(dayNumber[currentDay].pricePerGlass, 1, false) + ">";
                            numberOfGlassesToMakeEntry = "  ";
                            if (dayNumber[currentDay].numberOfGlassesMade.ToString().Length < 2) { numberOfGlassesToMakeEntry += " "; }
                            numberOfGlassesToMakeEntry += dayNumber[currentDay].numberOfGlassesMade;
                        }
                        else if (planningSelection == 2)
                        {
                            if (dayNumber[currentDay].numberOfSigns < 10) { numberOfSignsEntry = "   "; }
                            else { numberOfSignsEntry = "  "; }
                            numberOfSignsEntry += dayNumber[currentDay].numberOfSigns + "   ";
                            pricePerGlassEntry = " " + FormatFinance(dayNumber[currentDay].pricePerGlass, 1, false);
                            numberOfGlassesToMakeEntry = "< ";
                            if (dayNumber[currentDay].numberOfGlassesMade.ToString().Length < 2) { numberOfGlassesToMakeEntry += " "; }
                            numberOfGlassesToMakeEntry += dayNumber[currentDay].numberOfGlassesMade;
                            // Every glasses count gives the same total width: "< " + " 5" + "  >",
                            // "< " + "12" + "  >" and "< " + "100" + " >" are each seven
                            // characters.
                            if (dayNumber[currentDay].numberOfGlassesMade < 10) { numberOfGlassesToMakeEntry += "  >"; }
                            else if (dayNumber[currentDay].numberOfGlassesMade > 9 && dayNumber[currentDay].numberOfGlassesMade < 100) { numberOfGlassesToMakeEntry += "  >"; }
                            else if (dayNumber[currentDay].numberOfGlassesMade == 100) { numberOfGlassesToMakeEntry += " >"; }
                        }
                        // Carries the previous day's closing balance into today before
                        // calculateDay; for day 1 this reads day 0, which holds the starting
                        // capital.
                        dayNumber[currentDay].startingBankBalance = dayNumber[currentDay - 1].bankBalance;
                        // Recomputed every frame while planning, so the report below follows each
                        // change to signs, price and glasses; sales and profit read Unknown until
                        // the day is played.
                        dayNumber[currentDay].calculateDay();
                        dailyFinancialReportText = "    FINANCIAL REPORT\n\nGlasses Sold:  Unknown" +
                            "\nEXPENSES:\n - Advertising:  " + FormatFinance(dayNumber[currentDay].advertisingExpenses, 2, false);
                        dailyFinancialReportText += "\n - Stock:        ";
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].stockExpenses, 2, false);
                        dailyFinancialReportText += "\n                 ";
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].totalExpenses, 2, false);
                        dailyFinancialReportText += "\nBreak-Even Point:\n =         ";
                        // Break-even is shown only when it is positive and reachable with the
                        // glasses made: one reads "1 Glass", larger counts get "es", and anything
                        // else reads NOT POSSIBLE.
                        if (dayNumber[currentDay].BreakEvenPoint() > 0 && dayNumber[currentDay].BreakEvenPoint() <= dayNumber[currentDay].numberOfGlassesMade)
                        {
                            dailyFinancialReportText += "  " + dayNumber[currentDay].BreakEvenPoint() + " Glass"; if (dayNumber[currentDay].BreakEvenPoint() > 1) { dailyFinancialReportText += "es"; }
                        }
                        else { dailyFinancialReportText += "NOT POSSIBLE"; }
                        dailyFinancialReportText += "\n\nPROFIT:         Unknown" +
                            "\nBANK ACCOUNT:   ";
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].bankBalanceBeforeProfit, 3, false);
                    }
                    else if (stage == "Day")
                    {
                        // The glass count falls linearly from the number made towards made minus
                        // potential sales; e.g. with 50 made and 30 potential sales, clock 120 of
                        // 240 leaves 50 − 0.5 × 30 = 35, so sprites 0 to 34 are shown.
                        clock++;
                        if (clock < dayLength)
                        {
                            numberOfRemainingGlasses = (dayNumber[currentDay].numberOfGlassesMade - (clock / ((float)dayLength)) * dayNumber[currentDay].potentialNumberOfGlassesSold);
                            // Clamped to 0 to 100 so the count never goes below zero or past the
                            // number of glass sprites.
                            numberOfRemainingGlasses = MathHelper.Clamp(numberOfRemainingGlasses, 0, 100);
                            for (int i = 0; i < 100; i++)
                            {
                                if (i < numberOfRemainingGlasses) { lemonadeGlass[i].alive = true; }
                                else { lemonadeGlass[i].alive = false; }
                            }
                        }
                        else { stage = "EndOfDayReport"; }
                    }
                    else if (stage == "EndOfDayReport")
                    {
                        // Entering the chart resets topBankBalance so its scale is recomputed from
                        // the current balances.
                        if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        { stage = "Overall Report"; clickInstanceLoud.Play(); topBankBalance = 0; }
                        // The summary view of the same day now that results exist, showing the
                        // actual weather, sales, income and profit.
                        dailyPortfolioPlanningText = "       SUMMARY\n\nWeather was:\n              " + dayNumber[currentDay].weatherDescription + "\nCost per Glass:  " + FormatFinance(dayNumber[currentDay].costPerGlass, 1, false) + "\nCost per Sign:   " + FormatFinance(dayNumber[currentDay].costPerSign, 1, false)
                            + "\n\nNumber of Signs:\nPrice per Glass:\nNumber of Glasses\n           Made:";
                        if (dayNumber[currentDay].numberOfSigns < 10) { numberOfSignsEntry = "   "; }
                        else { numberOfSignsEntry = "  "; }
                        numberOfSignsEntry += dayNumber[currentDay].numberOfSigns + "   ";
                        pricePerGlassEntry = " " + FormatFinance(dayNumber[currentDay].pricePerGlass, 1, false);
                        // Plain values without brackets, since nothing can be edited on this
                        // screen.
                        numberOfGlassesToMakeEntry = "  " + dayNumber[currentDay].numberOfGlassesMade;
                        dailyFinancialReportText = "    FINANCIAL REPORT\n\nGlasses Sold:       " + dayNumber[currentDay].numberOfGlassesSold +
                            "\nEXPENSES:\n - Advertising:  " + FormatFinance(dayNumber[currentDay].advertisingExpenses, 2, false);
                        dailyFinancialReportText += "\n - Stock:        ";
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].stockExpenses, 2, false);
                        dailyFinancialReportText += "\n                 ";
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].totalExpenses, 2, false);
                        // The sold count is padded to three characters before " x ", e.g. 7
                        // becomes "7  " and 45 becomes "45 ".
                        dailyFinancialReportText += "\nINCOME:\n = " + dayNumber[currentDay].numberOfGlassesSold;
                        if (dayNumber[currentDay].numberOfGlassesSold < 10) { dailyFinancialReportText += " "; }
                        if (dayNumber[currentDay].numberOfGlassesSold < 100) { dailyFinancialReportText += " "; }
                        dailyFinancialReportText += " x " + FormatFinance(dayNumber[currentDay].pricePerGlass, 1, false) + " = ";
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].income, 2, false);
                        dailyFinancialReportText += "\n\nPROFIT:         ";
                        // Profit is the only figure formatted with canBeNegative, so a loss shows
                        // a minus sign and a gain a matching space.
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].profit, 2, true);
                        dailyFinancialReportText += "\nBANK ACCOUNT:   ";
                        dailyFinancialReportText += FormatFinance(dayNumber[currentDay].bankBalance, 3, false);
                    }
                    else if (stage == "Overall Report")
                    {
                        if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        {
                            // In the full version, days 1 to 29 lead to the next day's planning
                            // while the balance is above 0.1, which for the integer balance means
                            // at least 1; finishing day 30 records the day-30 balance as a high
                            // score.
                            if (!Guide.IsTrialMode)
                            {
                                if (currentDay < numberOfDays - 1)
                                {
                                    // A balance of zero or less ends the run back at START with
                                    // new weather.
                                    if (dayNumber[currentDay].bankBalance > 0.1)
                                    { currentDay++; stage = "Budget"; clickInstanceLoud.Play(); }
                                    else { stage = "START"; clickInstanceLoud.Play(); SetupWeather();}
                                }
                                else { SubmitHighscore(companyName, dayNumber[numberOfDays-1].bankBalance); stage = "Highscores"; clickInstanceLoud.Play(); SetupWeather();}
                            }
                            else if (Guide.IsTrialMode)
                            {
                                // Trial players advance only up to day 10; after day 10 the trial
                                // notice offers the purchase.
                                if (currentDay < 10)
                                {
                                    if (dayNumber[currentDay].bankBalance > 0.1)
                                    { currentDay++; stage = "Budget"; clickInstanceLoud.Play(); }
                                    else { stage = "START"; clickInstanceLoud.Play(); SetupWeather();}
                                }
                                else { stage = "TrialContinue"; clickInstanceLoud.Play();}
                            }
                        }
                        // B returns to the day's summary; it is checked after A, so if both are
                        // newly pressed in one frame the game ends up on EndOfDayReport.
                        if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { stage = "EndOfDayReport"; clickInstanceLoud.Play(); }
                        // The chart ceiling is the highest balance of any day, raised to the next
                        // of 500, 1000, 2000, 5000 and so on up to 100000; e.g. a best of 1300
                        // becomes 2000, and above 100000 the raw maximum is kept.
                        for (int i = 0; i < numberOfDays; i++) { if (dayNumber[i].bankBalance > topBankBalance) { topBankBalance = dayNumber[i].bankBalance; } }
                        if (topBankBalance <= 500) { topBankBalance = 500; }
                        else if (topBankBalance <= 1000) { topBankBalance = 1000; }
                        else if (topBankBalance <= 2000) { topBankBalance = 2000; }
                        else if (topBankBalance <= 5000) { topBankBalance = 5000; }
                        else if (topBankBalance <= 10000) { topBankBalance = 10000; }
                        else if (topBankBalance <= 20000) { topBankBalance = 20000; }
                        else if (topBankBalance <= 50000) { topBankBalance = 50000; }
                        else if (topBankBalance <= 100000) { topBankBalance = 100000; }
                        // Dots sit 27 pixels apart from x 211 and rise up to 340 pixels above y
                        // 586 in proportion to balance over the ceiling, centred on the sprite; a
                        // balance of 1000 against a ceiling of 2000 sits 170 pixels up.
                        for (int i = 0; i < numberOfDays; i++)
                        { graphDot[i].position = new Vector2(211 + (i * 27) - graphDot[i].sprite.Width / 2, 586 - dayNumber[i].bankBalance * 340 / topBankBalance - graphDot[i].sprite.Height / 2); }
                    }
                    else if (stage=="TrialContinue"){
                        // If trial mode has ended by the time this stage runs, play carries on
                        // with the next day's planning.
                        if (Guide.IsTrialMode) { if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        { clickInstanceLoud.Play(); if (CanPlayerBuyGame(controllingPlayer)) { Guide.ShowMarketplace(controllingPlayer);} else { purchaseNotAllowed = true; purchaseNotAllowedState = 0; }}
                        else if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { clickInstanceLoud.Play(); stage = "Highscores"; SetupWeather(); } }
                        else { currentDay++; stage = "Budget"; }
                    }
                    else if (stage == "TrialBegin")
                    { if (Guide.IsTrialMode)
                    { if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        { clickInstanceLoud.Play(); if (CanPlayerBuyGame(controllingPlayer)){ Guide.ShowMarketplace(controllingPlayer); } else { purchaseNotAllowed = true; purchaseNotAllowedState = 0; } }
                        else if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { clickInstanceLoud.Play(); stage = "Main Menu";  SetupWeather();  }
                        else if (gamePadState.IsButtonDown(Buttons.X) && !prevGamePadState.IsButtonDown(Buttons.X)) 
                        {clickInstanceLoud.Play(); stage = "Game Setup";} }
                    else
                    { stage = "Game Setup"; } }
                    else if (stage == "TrialExit")
                    {
                        // A exits only after 300 frames on this screen, the same moment Draw
                        // starts showing the exit option.
                        if (Guide.IsTrialMode)
                        { exitTimer++; if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                        {if (exitTimer > 300) { clickInstanceLoud.Play(); this.Exit();} }
                        else if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                        { stage = "Main Menu"; clickInstanceLoud.Play(); SetupWeather(); }
                        else if (gamePadState.IsButtonDown(Buttons.X) && !prevGamePadState.IsButtonDown(Buttons.X))
                        { clickInstanceLoud.Play(); if (CanPlayerBuyGame(controllingPlayer)) { Guide.ShowMarketplace(controllingPlayer); } else { purchaseNotAllowed = true; purchaseNotAllowedState = 0; } } }
                        else { stage = "Main Menu"; SetupWeather(); }
                    }
                }
                #endregion
            }
            else if (purchaseNotAllowed)
            {
                // B dismisses either message; stage logic then resumes from whatever stage was
                // set, which is START in the profile case.
                if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                { clickInstanceLoud.Play(); if (purchaseNotAllowedState == 0) { purchaseNotAllowed = false; } else if (purchaseNotAllowedState == 1) { purchaseNotAllowed = false; } }
            }
            else if (gamePaused)
            {
                // While paused, A resumes, B goes to the main menu and X flips the music setting,
                // which the music block applies on the next frame.
                if (gamePadState.IsButtonDown(Buttons.A) && !prevGamePadState.IsButtonDown(Buttons.A))
                { clickInstanceLoud.Play(); gamePaused = false; }
                else if (gamePadState.IsButtonDown(Buttons.B) && !prevGamePadState.IsButtonDown(Buttons.B))
                { clickInstanceLoud.Play(); gamePaused = false; stage = "Main Menu"; }
                else if (gamePadState.IsButtonDown(Buttons.X) && !prevGamePadState.IsButtonDown(Buttons.X))
                { if (musicWanted) { musicWanted = false; } else if (!musicWanted) { musicWanted = true; } }
            }
            // Saved last so the next frame's press-edge checks compare against this frame.
            prevGamePadState = gamePadState;
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The field and desk are drawn under every screen; each stage adds its own layer, and
            // the overlays at the end draw over everything.
            graphics.GraphicsDevice.Clear(Color.CornflowerBlue);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(field.sprite, field.position, Color.White);
            spriteBatch.Draw(lemonadeDesk.sprite, lemonadeDesk.position, Color.White);

            #region backgrounds & menus
            // Textures named here are loaded through Content inside Draw; the ContentManager
            // caches each asset after its first load, so later frames reuse it.
            if (stage == "SolnoRaPresents")
            { spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\SolnoRaPresents"), Vector2.Zero, Color.White); }
            else if (stage == "LemonadeLtdScreen")
            { spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeLtd"), Vector2.Zero, Color.White); }
            else if (stage == "START")
            {
                spriteBatch.DrawString(titleFont, "Press START (  )", new Vector2(200, 100), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerStart"), new Vector2(975, 100), Color.White);
            }
            else if (stage == "Main Menu")
            {
                spriteBatch.Draw(mainMenu.sprite, mainMenu.position, Color.White);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(1096, 105), Color.White);
                spriteBatch.DrawString(smallFont, "   Select", new Vector2(980, 125), Color.Black);
                // Each of the four items is drawn once: red with a glass marker when selected,
                // black otherwise; the marker becomes an empty glass during the delay after a
                // choice.
                for (int i = 0; i < 4; i++)
                {
                    if (i == mainMenuSelection)
                    {
                        switch (mainMenuSelection)
                        {
                            case 0:
                                spriteBatch.DrawString(titleFont, "Begin Game", new Vector2(302, 187), Color.Red);
                                break;
                            case 1:
                                spriteBatch.DrawString(titleFont, "Instructions", new Vector2(302, 297), Color.Red);
                                break;
                            case 2: spriteBatch.DrawString(titleFont, "Highscores", new Vector2(302, 407), Color.Red);
                                break;
                            case 3: spriteBatch.DrawString(titleFont, "Exit Game", new Vector2(302, 517), Color.Red);
                                break;
                        }
                        if (!selectionMade)
                        {
                            switch (mainMenuSelection)
                            {
                                case 0: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassFull"), new Vector2(222, 167), colorTransparent); break;
                                case 1: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassFull"), new Vector2(222, 277), colorTransparent); break;
                                case 2: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassFull"), new Vector2(222, 387), colorTransparent); break;
                                case 3: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassFull"), new Vector2(222, 497), colorTransparent); break;
                                default: break;
                            }
                        }
                        else if (selectionMade)
                        {
                            switch (mainMenuSelection)
                            {
                                case 0: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassEmpty"), new Vector2(252, 217), colorTransparent); break;
                                case 1: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassEmpty"), new Vector2(252, 327), colorTransparent); break;
                                case 2: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassEmpty"), new Vector2(252, 437), colorTransparent); break;
                                case 3: spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\LemonadeGlassEmpty"), new Vector2(252, 547), colorTransparent); break;
                                default: break;
                            }
                        }
                    }
                    if (i != mainMenuSelection)
                    {
                        switch (i)
                        {
                            case 0: spriteBatch.DrawString(titleFont, "Begin Game", new Vector2(302, 187), Color.Black); break;
                            case 1: spriteBatch.DrawString(titleFont, "Instructions", new Vector2(302, 297), Color.Black); break;
                            case 2: spriteBatch.DrawString(titleFont, "Highscores", new Vector2(302, 407), Color.Black); break;
                            case 3: spriteBatch.DrawString(titleFont, "Exit Game", new Vector2(302, 517), Color.Black); break;
                        }
                    }
                }
            }
            else if (stage == "Help")
            {
                spriteBatch.Draw(mainMenu.sprite, mainMenu.position, Color.White);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(876, 105), Color.White);
                spriteBatch.DrawString(smallFont, "Back", new Vector2(920, 105), Color.Black);
                spriteBatch.DrawString(smallFont, helpScreenText, new Vector2(151, 178), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\GoodLuck"), new Vector2(900, 180), Color.White);
            }
            else if (stage == "Highscores")
            {
                spriteBatch.Draw(mainMenu.sprite, mainMenu.position, Color.White);
                // The table is read from storage on each frame this screen is drawn, and is a
                // blank ten-entry table when no device or profile is available.
                HighScoreTable data = LoadHighScores();
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(876, 105), Color.White);
                spriteBatch.DrawString(smallFont, "Back", new Vector2(920, 105), Color.Black);
                spriteBatch.DrawString(portfolioFont, "Company Name", new Vector2(360, 180), Color.Black);
                spriteBatch.DrawString(portfolioFont, "Final Bank Balance", new Vector2(700, 180), Color.Black);
                // Ten rows are drawn, matching the table size created in START and LoadHighScores.
                for (int i = 0; i < 10; i++)
                { spriteBatch.DrawString(smallFont, data.name[i], new Vector2(360, 240 + i * 40), Color.Black); }
                for (int i = 0; i < 10; i++)
                { spriteBatch.DrawString(smallFont, FormatFinance(data.finalBankBalance[i], 4, false), new Vector2(800, 240 + i * 40), Color.Black); }
            }
            else if (stage == "Exit")
            {
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\gray"), Vector2.Zero, new Color(255, 255, 255, 220));
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\PauseMenu"), Vector2.Zero, Color.White);
                spriteBatch.DrawString(titleFont, " EXIT?", new Vector2(450, 208), Color.Navy);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(812, 382), Color.White);
                spriteBatch.DrawString(smallFont, "     Exit Game", new Vector2(630, 402), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(412, 382), Color.White);
                spriteBatch.DrawString(smallFont, "Return", new Vector2(452, 377), Color.Black);
            }
            else if (stage == "Game Setup")
            {
                spriteBatch.Draw(gameSetupScreen.sprite, gameSetupScreen.position, Color.White);
                // Slots are 64 pixels apart from x 105; the selected one is red with the selector
                // sprite above it.
                for (int i = 0; i < numberOfInitials; i++)
                {
                    if (i != initialSelection)
                    {
                        spriteBatch.DrawString(titleFont, companyNameInitial[i].initial, new Vector2(105 + i * 64, 95), Color.Black);
                    }
                    else if (i == initialSelection)
                    {
                        spriteBatch.DrawString(titleFont, companyNameInitial[i].initial, new Vector2(105 + i * 64, 95), Color.Red);
                        spriteBatch.Draw(initialSelector.sprite, new Vector2(105 + i * 64, 50), Color.White);
                    }
                }
                spriteBatch.DrawString(portfolioFont, "Enter your company's name", new Vector2(142, 304), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(610, 390), Color.White);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(140, 390), Color.White);
                spriteBatch.DrawString(smallFont, "Go Back", new Vector2(180, 390), Color.Black);
                spriteBatch.DrawString(smallFont, "Begin Game", new Vector2(480, 410), Color.Black);
            }
            #endregion

            #region Budget
            else if (stage == "Budget")
            {
                // The company name is drawn slot by slot from the initials rather than from
                // companyName.
                for (int i = 0; i < numberOfInitials; i++)
                { spriteBatch.DrawString(titleFont, companyNameInitial[i].initial, new Vector2(105 + i * 64, 95), Color.Black); }
                spriteBatch.Draw(dailyPortfolio.sprite, dailyPortfolio.position, Color.White);
                spriteBatch.DrawString(portfolioFont, "Day " + currentDay, new Vector2(145, 115), Color.Black);
                spriteBatch.DrawString(portfolioFont, dailyPortfolioPlanningText, new Vector2(153, 179), Color.Black);
                // The forecast picture uses the 0 to 5 forecast number rolled in SetupWeather.
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\WeatherForecast\weatherForecast" + dayNumber[currentDay].weatherForecastNumber), new Vector2(500, 250), Color.White);
                spriteBatch.DrawString(portfolioFont, dailyFinancialReportText, new Vector2(662, 179), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(1096, 105), Color.White);
                spriteBatch.DrawString(smallFont, "Begin Day", new Vector2(980, 125), Color.Black);
                // Red marks the row the stick is editing; the other rows are blue.
                switch (planningSelection)
                {
                    case 0:
                        spriteBatch.DrawString(portfolioFont, numberOfSignsEntry, new Vector2(459, 439), Color.Red);
                        spriteBatch.DrawString(portfolioFont, pricePerGlassEntry, new Vector2(459, 476), Color.Blue);
                        spriteBatch.DrawString(portfolioFont, numberOfGlassesToMakeEntry, new Vector2(459, 549), Color.Blue);
                        break;
                    case 1:
                        spriteBatch.DrawString(portfolioFont, numberOfSignsEntry, new Vector2(459, 439), Color.Blue);
                        spriteBatch.DrawString(portfolioFont, pricePerGlassEntry, new Vector2(459, 476), Color.Red);
                        spriteBatch.DrawString(portfolioFont, numberOfGlassesToMakeEntry, new Vector2(459, 549), Color.Blue);
                        break;
                    case 2:
                        spriteBatch.DrawString(portfolioFont, numberOfSignsEntry, new Vector2(459, 439), Color.Blue);
                        spriteBatch.DrawString(portfolioFont, pricePerGlassEntry, new Vector2(459, 476), Color.Blue);
                        spriteBatch.DrawString(portfolioFont, numberOfGlassesToMakeEntry, new Vector2(459, 549), Color.Red);
                        break;
                    default: break;
                }
            }
            #endregion

            #region Day && report second half
            else if (stage == "Day")
            {
                for (int i = 0; i < numberOfInitials; i++)
                { spriteBatch.DrawString(titleFont, companyNameInitial[i].initial, new Vector2(105 + i * 64, 95), Color.Black); }
                for (int i = 0; i < 100; i++)
                { if (lemonadeGlass[i].alive) { spriteBatch.Draw(lemonadeGlass[i].sprite, lemonadeGlass[i].position, colorTransparent); } }
                // With no glasses made, a closed sign is drawn over the scene.
                if (dayNumber[currentDay].numberOfGlassesMade == 0) { spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\closedsign"), Vector2.Zero, Color.White); }
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\digiclock"), new Vector2(988, 528), Color.White);
                // clock × 2 is shown as minutes after nine; e.g. clock 75 shows 11:30.
                spriteBatch.DrawString(portfolioFont, FormatTime(clock * 2), new Vector2(1004, 547), Color.Red);
            }
            else if (stage == "EndOfDayReport")
            {
                for (int i = 0; i < numberOfInitials; i++)
                { spriteBatch.DrawString(titleFont, companyNameInitial[i].initial, new Vector2(105 + i * 64, 95), Color.Black); }
                spriteBatch.Draw(dailyPortfolio.sprite, dailyPortfolio.position, Color.White);
                spriteBatch.DrawString(portfolioFont, "Day " + currentDay, new Vector2(145, 115), Color.Black);
                spriteBatch.DrawString(portfolioFont, dailyPortfolioPlanningText, new Vector2(153, 179), Color.Black);
                // Here the picture is picked by the day's actual weather value, where the planning
                // screen used the forecast number.
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\WeatherForecast\weatherForecast" + dayNumber[currentDay].weather), new Vector2(500, 250), Color.White);
                spriteBatch.DrawString(portfolioFont, dailyFinancialReportText, new Vector2(662, 179), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(1096, 105), Color.White);
                spriteBatch.DrawString(smallFont, "Next", new Vector2(1040, 125), Color.Black);
                // Values are grey because the plan can no longer be changed.
                spriteBatch.DrawString(portfolioFont, numberOfSignsEntry, new Vector2(459, 439), Color.Gray);
                spriteBatch.DrawString(portfolioFont, pricePerGlassEntry, new Vector2(459, 476), Color.Gray);
                spriteBatch.DrawString(portfolioFont, numberOfGlassesToMakeEntry, new Vector2(459, 549), Color.Gray);
            }
            #endregion

            #region overall report
            else if (stage == "Overall Report")
            {
                for (int i = 0; i < numberOfInitials; i++)
                { spriteBatch.DrawString(titleFont, companyNameInitial[i].initial, new Vector2(105 + i * 64, 95), Color.Black); }
                spriteBatch.Draw(overallReport.sprite, overallReport.position, Color.White);
                spriteBatch.DrawString(portfolioFont, "Finances", new Vector2(145, 115), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(1096, 105), Color.White);
                spriteBatch.DrawString(smallFont, "Next Day", new Vector2(990, 125), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(876, 105), Color.White);
                spriteBatch.DrawString(smallFont, "Back", new Vector2(920, 105), Color.Black);
                spriteBatch.DrawString(smallFont, "Bank Balance", new Vector2(155, 178), Color.Black);
                spriteBatch.DrawString(smallFont, "Day", new Vector2(1070, 592), Color.Black);
                spriteBatch.DrawString(portfolioFont, "Current Bank Balance: " + FormatFinance(dayNumber[currentDay].bankBalance, 3, false), new Vector2(572, 173), Color.Black);
                // X-axis labels mark every fifth day, 136 pixels apart.
                for (int i = 0; i < 7; i++) { spriteBatch.DrawString(smallFont, (i * 5).ToString(), new Vector2(202 + 136 * i, 594), Color.Black); }
                // Six y-axis labels 68 pixels apart split the 340-pixel height into five steps of
                // topBankBalance / 5, divided by 100 into whole currency units; a ceiling of 1000
                // gives 0, 2, 4, 6, 8, 10.
                for (int i = 0; i < 6; i++) { spriteBatch.DrawString(smallFont, (int)(i * topBankBalance / 500f) + "", new Vector2(156, 578 - i * 68), Color.Black); }
                // Only days up to the current one are plotted, starting with the day-0 starting
                // balance.
                for (int i = 0; i <= currentDay; i++) { spriteBatch.Draw(graphDot[i].sprite, graphDot[i].position, Color.White); }
            }
            #endregion

            #region free trial
            else if (stage == "TrialContinue")
            {
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\gray"), Vector2.Zero, new Color(255, 255, 255, 220));
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\PauseMenu"), Vector2.Zero, Color.White);
                spriteBatch.DrawString(smallFont, "Trial Mode is limited to the first \n10 days of play.\n\nTo continue, you must purchase \nthe full version", new Vector2(410, 178), Color.Navy);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(812, 382), Color.White);
                spriteBatch.DrawString(smallFont, "Purchase Full Game", new Vector2(580, 402), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(412, 382), Color.White);
                spriteBatch.DrawString(smallFont, "Exit", new Vector2(452, 377), Color.Black);
            }
            else if (stage == "TrialBegin")
            {
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\gray"), Vector2.Zero, new Color(255, 255, 255, 220));
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\PauseMenu"), Vector2.Zero, Color.White);
                spriteBatch.DrawString(smallFont, "Trial Mode is limited to the first \n10 days of play.\n\nTo play for longer, you must \npurchase the full version.", new Vector2(410, 178), Color.Navy);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(812, 382), Color.White);
                spriteBatch.DrawString(smallFont, "Purchase Full Game", new Vector2(580, 402), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(412, 382), Color.White);
                spriteBatch.DrawString(smallFont, "Return", new Vector2(452, 377), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonX"), new Vector2(812, 332), Color.White);
                spriteBatch.DrawString(smallFont, "    Play Trial", new Vector2(630, 352), Color.Black);
            }
            else if (stage == "TrialExit")
            {
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\Lemonade Ltd. Ad copy"), Vector2.Zero, Color.White);
                // The exit option shows only once exitTimer passes 300, the same count Update
                // requires before A exits.
                if (exitTimer > 300)
                {
                    spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(523, 214), Color.White);
                    spriteBatch.DrawString(smallFont, "Exit Game", new Vector2(563, 234), Color.Black);
                }
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(523, 164), Color.White);
                spriteBatch.DrawString(smallFont, "Return", new Vector2(563, 184), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonX"), new Vector2(523, 114), Color.White);
                spriteBatch.DrawString(smallFont, "Purchase Full Game", new Vector2(563, 134), Color.Black);
            }
            #endregion

            // Overlays are drawn after the stage layer so they cover it; state 0 shows the
            // purchase message and state 1 the profile message.
            if (purchaseNotAllowed)
            {
                // A mostly opaque grey layer dims the scene before the panel is drawn on top.
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\gray"), Vector2.Zero, new Color(255, 255, 255, 220));
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\PauseMenu"), Vector2.Zero, Color.White);
                if (purchaseNotAllowedState == 0)
                {
                    spriteBatch.DrawString(portfolioFont, "\nPurchase not Allowed\nIn Current Profile\nA Live Profile \n  is Required", new Vector2(460, 158), Color.Navy);
                    spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(812, 382), Color.White);
                    spriteBatch.DrawString(smallFont, "Return to Game", new Vector2(630, 402), Color.Black);
                }
                else if (purchaseNotAllowedState == 1)
                {
                    spriteBatch.DrawString(portfolioFont, "\nA Gamer Profile is\nRequired to Play\n\nPlease Login to your\nProfile and Try Again", new Vector2(460, 158), Color.Navy);
                    spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(812, 382), Color.White);
                    spriteBatch.DrawString(smallFont, "       Go Back", new Vector2(630, 402), Color.Black);
                }
            }
            if (gamePaused)
            {
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\gray"), Vector2.Zero, new Color(255, 255, 255, 220));
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\PauseMenu"), Vector2.Zero, Color.White);
                spriteBatch.DrawString(titleFont, " GAME\nPAUSED", new Vector2(460, 158), Color.Navy);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonA"), new Vector2(812, 382), Color.White);
                spriteBatch.DrawString(smallFont, "Return to Game", new Vector2(630, 402), Color.Black);
                string musicOption = "Turn Music ";
                // The label names the action X will take, the opposite of the current setting.
                if (musicWanted == false) { musicOption += "On"; } else if (musicWanted == true) { musicOption += "Off"; }
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonX"), new Vector2(812, 342), Color.White);
                spriteBatch.DrawString(smallFont, musicOption, new Vector2(630, 362), Color.Black);
                spriteBatch.Draw(Content.Load<Texture2D>(@"Sprites\xboxControllerButtonB"), new Vector2(412, 382), Color.White);
                spriteBatch.DrawString(smallFont, "Exit Game", new Vector2(452, 377), Color.Black);
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }

        #region format stuff
        /// <summary>
        /// Converts minutes after 09:00 to a zero-padded HH:MM string; e.g. 75 gives hours 10 and
        /// minutes 15, so "10:15", and 478 gives "16:58". Hours are not wrapped at 24.
        /// </summary>
        public string FormatTime(int minutesPastNine)
        {
            string formattedTime = null;
            int hours = 9 + minutesPastNine / 60;
            int minutes = minutesPastNine % 60;
            if (hours.ToString().Length < 2) { formattedTime = "0"; }
            formattedTime += hours + ":";
            if (minutes.ToString().Length < 2) { formattedTime += "0"; }
            formattedTime += minutes;
            return formattedTime;
        }
        /// <summary>
        /// Formats an amount in hundredths as currency, with the whole-unit part right-aligned in
        /// poundDigits characters; e.g. -1234 with 3 digits and canBeNegative gives "-$ 12.34".
        /// </summary>
        public string FormatFinance(int amount, int poundDigits, bool canBeNegative)
        {
            string formattedFinance = null;
            // Integer division and remainder both keep the sign, so -5 gives 0 whole units and -5
            // hundredths; testing both parts catches small negatives, giving "-$  0.05" with 3
            // digits.
            int pounds = amount / 100;
            int pence = amount % 100;
            if (pounds < 0 || pence < 0) { formattedFinance = "-"; pounds *= -1; }
            else if (canBeNegative) { formattedFinance = " "; }
            if (pence < 0) { pence *= -1; }
            formattedFinance += currency;
            // Pads only when the whole-unit part is shorter than poundDigits; longer values are
            // printed in full and widen the string.
            for (int i = 0; i < poundDigits - pounds.ToString().Length; i++) { formattedFinance += " "; }
            formattedFinance += pounds + ".";
            if (pence < 10) { formattedFinance += "0"; }
            formattedFinance += pence;
            return formattedFinance;
        }
        #endregion

        /// <summary>
        /// Inserts a score into the ten-entry table, kept in descending order, and saves it; e.g.
        /// with 900, 800, 700 at the top, 750 goes to position 2, the entries from position 2
        /// onward shift down one and the tenth is dropped.
        /// </summary>
        public void SubmitHighscore(string name, int score)
        {
            HighScoreTable data = LoadHighScores();

            // Find the position where the player's new score should be inserted.
            for (int i = 0; i < 10; i++)
            {
                // Strictly greater, so a score equal to an existing one goes below it, and a score
                // above no entry leaves the table unchanged, though it is still saved.
                if (score > data.finalBankBalance[i])
                {
                    // Shuffle any other scores down to make room for the new one.
                    for (int j = 10 - 1; j > i; j--)
                    {
                        data.name[j] = data.name[j - 1];
                        data.finalBankBalance[j] = data.finalBankBalance[j - 1];
                    }

                    // The break stops the search after the first insert, so the score appears
                    // once.
                    data.name[i] = name;
                    data.finalBankBalance[i] = score;
                    break;
                }
            }

            // Save the updated high score table.
            SaveHighScores(data);
        }
        /// <summary>
        /// Writes the table as XML to the high-score file in the save container. Without a
        /// connected device or a signed-in profile, nothing is written and the device selector is
        /// shown instead.
        /// </summary>
        public void SaveHighScores(HighScoreTable datasav)
        {
            //Get the gamer the device is associated with.
            SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];

            // Check if we have a valid device.
            if (device != null && device.IsConnected && (gamer != null))
            {
                // Open a storage container.
                StorageContainer container = null;
                storageDeviceSelected = true;
                try
                {
                container = device.OpenContainer(containerName);
                }
                catch { storageDeviceSelected = false; }
                // Get the path of the save game.
                if (storageDeviceSelected && container != null)
                {
                    // FileMode.Create replaces any existing contents, so the file holds only the
                    // table written here.
                    string filename = Path.Combine(container.Path, HighScoresFilename);

                    // Create the file, replacing any older one.
                    FileStream stream = File.Open(filename, FileMode.Create);

                    // Convert the object to XML data and put it in the stream.
                    try
                    {
                        // The stream is closed in the finally block even if serialising throws;
                        // the container is disposed only after that.
                        XmlSerializer serializer = new XmlSerializer(typeof(HighScoreTable));
                        serializer.Serialize(stream, datasav);
                    }
                    finally
                    {
                        // Close the file.
                        stream.Close();
                    }

                    // Dispose the container, to commit changes.
                    container.Dispose();

                }

            }
            else
            {
                // Restarts device selection; GetDevice sets the device and raises
                // GameSaveRequested again when the player finishes choosing.
                GameSaveRequested = true;
                stateobj = "GetDevice for Player One";
                Guide.BeginShowStorageDeviceSelector(controllingPlayer,
                    new AsyncCallback(GetDevice), stateobj);
            }
        }
        /// <summary>
        /// Reads the table back from the container's XML file and returns a new ten-entry table
        /// whenever there is no connected device, no signed-in profile, or the container cannot be
        /// opened.
        /// </summary>
        public HighScoreTable LoadHighScores()
        {
            // Get the gamer the device is associated with.
            SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];

            // Check if we have a valid device.
            if (device != null && device.IsConnected && (gamer != null))
            {
                // Open a storage container.
                StorageContainer container = null;
                storageDeviceSelected = true;
                try
                {
                    container = device.OpenContainer(containerName);
                }
                catch { storageDeviceSelected = false; }
                // Get the path of the save game.
                if (storageDeviceSelected && container != null)
                {
                    // The file is opened with OpenOrCreate and read-only access; START writes a
                    // default table when the file is missing, so it normally already holds XML.
                    string filename = Path.Combine(container.Path, HighScoresFilename);

                    // Open the file.
                    FileStream stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
                    HighScoreTable loadedtable;
                    // Read the data from the file.
                    try
                    {
                        // The stream is closed in the finally block even if deserialising throws,
                        // and the container is disposed before the loaded table is returned.
                        XmlSerializer serializer = new XmlSerializer(typeof(HighScoreTable));

                        loadedtable = (HighScoreTable)serializer.Deserialize(stream);
                    }
                    finally
                    {
                        // Close the file.
                        stream.Close();
                    }
                    // Dispose the container, to commit changes.
                    container.Dispose();
                    return loadedtable;
                }
                //If loading failed
                return new HighScoreTable(10);
            }

            // If the device or gamer is null
            return new HighScoreTable(10);
            
        }
    }
}
