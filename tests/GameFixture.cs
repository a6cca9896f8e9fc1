/*
 * Drives one real Game1 from xUnit tests through the game's own loop. The constructor points HOME
 * at a fresh temp folder, starts the game on a background thread and blocks until it reaches
 * START. After that, every call goes through Play, which queues a sequence of steps that Tick,
 * called from the Driver component each update, advances one item per frame on the game thread.
 * Reflection helpers read and write Game1's private fields only from inside such steps. Step
 * builders such as Press, Stick, ToMainMenu and PlayDay chain with Concat into longer scripts, and
 * any exception from a step or from the game is thrown again on the test's thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Lemonade_Ltd._360.Tests
{
    /// <summary>
    /// Every test class marked [Collection("game")] shares this one fixture, so xUnit runs them one
    /// after another against the same game, and no test can assume where the one before left it.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// Runs one Game1 for all tests on a thread of its own, as Program.Main runs it, with SDL virtual
    /// controllers on PlayerIndex.One and PlayerIndex.Two. Play queues steps that run one frame at a
    /// time on the game's thread.
    /// </summary>
    public class GameFixture : IDisposable
    {
        /// <summary>
        /// Button indices on the virtual pads, named as the tests use them; Press hands them
        /// straight to SDL.
        /// </summary>
        public const int A = 0, B = 1, X = 2, Start = 6;
        /// <summary>
        /// Full deflection of an SDL axis, the largest short; Stick takes values from -Full to
        /// Full.
        /// </summary>
        public const short Full = 32767;
        /// <summary>
        /// A fresh folder for each run, so no earlier saves reach the tests.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "lemonade-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each stage the game shows, with the frame it first showed in.
        /// </summary>
        public readonly List<(int frame, string stage)> StageLog = new List<(int, string)>();
        public Game1 Game;
        /// <summary>
        /// Play fills this on the test thread and Tick drains it on the game thread, hence the
        /// concurrent queue.
        /// </summary>
        readonly ConcurrentQueue<(IEnumerator<int> steps, TaskCompletionSource done)> queue = new ConcurrentQueue<(IEnumerator<int>, TaskCompletionSource)>();
        (IEnumerator<int> steps, TaskCompletionSource done) current;
        /// <summary>
        /// Index 0 is PlayerIndex.One and index 1 is Two; each stays zero until Tick opens it.
        /// </summary>
        readonly IntPtr[] pads = new IntPtr[2];
        readonly Thread thread;
        /// <summary>
        /// Set by the game thread when Run throws, or by Play on a timeout; once it is set, every
        /// later Play fails at once.
        /// </summary>
        Exception failure;
        /// <summary>
        /// Counts Driver updates, and StageLog's frame numbers come from it.
        /// </summary>
        int frame;

        #region SDL virtual joystick
        const string sdl = "libSDL2-2.0.so.0";
        [DllImport(sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        #endregion

        public GameFixture()
        {
            Directory.CreateDirectory(Home);
            // On Unix, .NET reads the user profile folder from HOME, so StorageContainer's
            // SavedGames folder lands under Home; this has to happen before the game thread
            // starts.
            Environment.SetEnvironmentVariable("HOME", Home);
            thread = new Thread(() =>
            {
                try
                {
                    // Game1 is created on this thread so its window and input belong to it, and
                    // Run blocks here until Game.Exit.
                    using (Game = new Game1())
                    {
                        // Without the fixed step, Run calls Update back to back, so frames pass as
                        // fast as the machine allows.
                        Game.IsFixedTimeStep = false;
                        Game.Components.Add(new Driver(this));
                        Game.Run();
                    }
                }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            thread.Start();
            // Waits up to 2000 frames for the splash screens to give way to START.
            Play(Until(() => Get<string>("stage") == "START", 2000));
        }

        /// <summary>
        /// The same path that StorageContainer builds under Home for the game's container.
        /// </summary>
        public string HighScoresFile { get { return Path.Combine(Home, "SavedGames", "Lem_Ltd_360", "highscores.1st"); } }

        public HighScoreTable ReadTable()
        {
            using (FileStream stream = File.OpenRead(HighScoresFile))
            {
                return (HighScoreTable)new XmlSerializer(typeof(HighScoreTable)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Carries out steps on the game's thread, one frame for each item, and waits for the end.
        /// </summary>
        public void Play(IEnumerable<int> steps)
        {
            // RunContinuationsAsynchronously keeps code waiting on this task from running on the
            // game thread inside SetResult.
            TaskCompletionSource done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            queue.Enqueue((steps.GetEnumerator(), done));
            // Polls every 100 ms so a dead game thread is noticed; 3000 polls make 300 s, the five
            // minutes in the message.
            for (int waited = 0; !done.Task.Wait(100); waited++)
            {
                if (failure != null || !thread.IsAlive) { throw new InvalidOperationException("the game stopped", failure); }
                // Storing the timeout in failure makes every later Play on this fixture throw as
                // well.
                if (waited == 3000) { throw failure = new TimeoutException("the steps took over five minutes"); }
            }
            // GetResult throws a failed step's own exception rather than an AggregateException.
            done.Task.GetAwaiter().GetResult();
        }

        public T Read<T>(Func<T> read)
        {
            T value = default(T);
            // read runs once on the game thread, and the closure carries its value back to be
            // returned after Play has waited.
            Play(Once(() => value = read()));
            return value;
        }

        /// <summary>
        /// A private field of Game1; on the game's thread only.
        /// </summary>
        public T Get<T>(string name) { return (T)Field(name).GetValue(Game); }

        public void Set(string name, object value) { Field(name).SetValue(Game, value); }

        /// <summary>
        /// Returns null for a name that is not a private instance field of Game1, and Get or Set
        /// then throws NullReferenceException.
        /// </summary>
        static FieldInfo Field(string name) { return typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance); }

        /// <summary>
        /// A field read from the test's thread.
        /// </summary>
        public T Field<T>(string name) { return Read(() => Get<T>(name)); }

        internal day Today { get { return Get<day[]>("dayNumber")[Get<int>("currentDay")]; } }

        #region steps
        /// <summary>
        /// action runs on the first MoveNext and the sequence ends right away, so it takes no frame
        /// of its own.
        /// </summary>
        public IEnumerable<int> Once(Action action) { action(); yield break; }

        public IEnumerable<int> Frames(int count) { for (int i = 0; i < count; i++) { yield return 0; } }

        public IEnumerable<int> Until(Func<bool> condition, int most = 600)
        {
            // The condition is checked before each frame, so one that already holds costs no
            // frames. Until(c, 60) with c never true yields 60 frames and throws on the 61st
            // check, and the exception reaches Play through Tick.
            for (int i = 0; !condition(); i++)
            {
                if (i == most) { throw new TimeoutException("not met in " + most + " frames, at stage " + Get<string>("stage")); }
                yield return 0;
            }
        }

        /// <summary>
        /// Holds a button for three frames, then lets it go for three.
        /// </summary>
        public IEnumerable<int> Press(int button, int pad = 0)
        {
            // Three frames held and three released, six in all, so two Presses in a row always
            // have released frames between them.
            SDL_JoystickSetVirtualButton(pads[pad], button, 1);
            foreach (int f in Frames(3)) { yield return f; }
            SDL_JoystickSetVirtualButton(pads[pad], button, 0);
            foreach (int f in Frames(3)) { yield return f; }
        }

        /// <summary>
        /// Holds the left stick (SDL's y points down) until done, then centres it for three frames.
        /// </summary>
        public IEnumerable<int> Stick(short x, short y, Func<bool> done, int most = 600)
        {
            // Axis 0 is the stick's x and axis 1 its y, so Full on y pushes down.
            SDL_JoystickSetVirtualAxis(pads[0], 0, x);
            SDL_JoystickSetVirtualAxis(pads[0], 1, y);
            // When done never becomes true, the stick is held for exactly most frames, which the
            // tests use as a timed hold.
            for (int i = 0; i < most && !done(); i++) { yield return 0; }
            SDL_JoystickSetVirtualAxis(pads[0], 0, 0);
            SDL_JoystickSetVirtualAxis(pads[0], 1, 0);
            foreach (int f in Frames(3)) { yield return f; }
        }

        /// <summary>
        /// Holds the stick until value changes once.
        /// </summary>
        public IEnumerable<int> Nudge(short x, short y, Func<int> value)
        {
            // Nudge is not an iterator, so before is read as soon as Nudge is called, not when its
            // first frame runs.
            int before = value();
            return Stick(x, y, () => value() != before);
        }

        public IEnumerable<int> ToMainMenu()
        {
            // Loops until the stage is Main Menu with no choice pending; each pass plays one input
            // chosen from the current state and then looks again.
            while (Get<string>("stage") != "Main Menu" || Get<bool>("selectionMade"))
            {
                string stage = Get<string>("stage");
                // An open purchase notice is checked first and closed on the controlling player's
                // pad, since PlayerIndex.One and Two cast to the pads' indexes 0 and 1. A pending
                // Main Menu choice waits a single frame.
                IEnumerable<int> next =
                    Get<bool>("purchaseNotAllowed") ? Press(B, (int)Get<PlayerIndex>("controllingPlayer")) :
                    Get<bool>("gamePaused") ? Press(B) :
                    stage == "SolnoRaPresents" || stage == "LemonadeLtdScreen" ? Press(A) :
                    stage == "START" || stage == "Budget" || stage == "Day" || stage == "EndOfDayReport" || stage == "Overall Report" ? Press(Start) :
                    stage == "Main Menu" ? Frames(1) : Press(B);
                foreach (int f in next) { yield return f; }
            }
        }

        public IEnumerable<int> OpenMenu(int entry)
        {
            foreach (int f in ToMainMenu()) { yield return f; }
            // Only moves down, one change of selection per Nudge.
            while (Get<int>("mainMenuSelection") != entry)
            {
                foreach (int f in Nudge(0, Full, () => Get<int>("mainMenuSelection"))) { yield return f; }
            }
            // Pressing A does not leave Main Menu within the Press, so the stage change is awaited
            // for up to 60 frames.
            foreach (int f in Press(A).Concat(Until(() => Get<string>("stage") != "Main Menu", 60))) { yield return f; }
        }

        /// <summary>
        /// From anywhere to day 1's Budget, through the trial notice when there is one.
        /// </summary>
        public IEnumerable<int> StartGame()
        {
            foreach (int f in OpenMenu(0)) { yield return f; }
            // TrialBegin shows up only in trial mode. X goes on to Game Setup, and the A below
            // takes Game Setup to Budget.
            if (Get<string>("stage") == "TrialBegin") { foreach (int f in Press(X)) { yield return f; } }
            foreach (int f in Press(A)) { yield return f; }
        }

        /// <summary>
        /// From Budget through the day to the Overall report.
        /// </summary>
        public IEnumerable<int> PlayDay()
        {
            // A starts the day, up to 300 frames pass until its report, and A moves on to Overall
            // Report.
            return Press(A).Concat(Until(() => Get<string>("stage") == "EndOfDayReport", 300)).Concat(Press(A));
        }
        #endregion

        void Tick()
        {
            frame++;
            // Pad one is attached on the first update and pad two on the tenth.
            if (frame == 1 || frame == 10)
            {
                int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                pads[frame == 1 ? 0 : 1] = SDL_JoystickOpen(index);
            }
            string stage = Get<string>("stage");
            // Records a stage only when it differs from the last entry, together with the frame it
            // was first seen in.
            if (StageLog.Count == 0 || StageLog[StageLog.Count - 1].stage != stage) { StageLog.Add((frame, stage)); }
            // A new sequence is taken only when none is running, so sequences never overlap and
            // run in the order Play queued them.
            if (current.steps == null && !queue.TryDequeue(out current)) { return; }
            try
            {
                // One MoveNext per update; true means the step yielded and wants another frame.
                if (current.steps.MoveNext()) { return; }
                current.done.SetResult();
            }
            catch (Exception e) { current.done.SetException(e); }
            // Clearing current after a finish or a failure lets the next update take the next
            // queued sequence.
            current = default;
        }

        public void Dispose()
        {
            // Exit is called on the game thread. Run then returns and the using disposes Game1,
            // and Join waits up to 10 s for that.
            Play(Once(() => Game.Exit()));
            thread.Join(10000);
        }

        class Driver : GameComponent
        {
            readonly GameFixture fixture;

            public Driver(GameFixture fixture) : base(fixture.Game) { this.fixture = fixture; }

            public override void Update(GameTime gameTime) { fixture.Tick(); }
        }
    }
}
