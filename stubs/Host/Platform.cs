// Stand-in for the phone platform under Xamarin.Forms (what Forms.Init and the Android head provide): the UI thread
// with its message loop, the platform services, the device info and the app's stored properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn
{
    // The UI thread's loop: one queue, run by whichever thread pumps it. Async void handlers count as started and
    // completed operations, so the loop knows when the app has nothing left to do.
    public class UiLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        int _running;

        public int ThreadId { get; private set; } = -1;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
                Monitor.PulseAll(_queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref _running);

        public override void OperationCompleted()
        {
            lock (_queue)
            {
                _running--;
                Monitor.PulseAll(_queue);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        // Runs queued work on this thread until the queue is empty and no more operations are running than are
        // waiting for the person (open alerts), or until the time is up.
        public void RunUntilIdle(Func<int> waitingForPerson, Action afterEach, Action<Exception> onError, TimeSpan timeout)
        {
            var old = Current;
            SetSynchronizationContext(this);
            ThreadId = Environment.CurrentManagedThreadId;
            var deadline = DateTime.UtcNow + timeout;
            try
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue)
                    {
                        while (_queue.Count == 0)
                        {
                            var left = deadline - DateTime.UtcNow;
                            if (_running <= waitingForPerson() || left <= TimeSpan.Zero)
                            {
                                return;
                            }
                            Monitor.Wait(_queue, left);
                        }
                        item = _queue.Dequeue();
                    }
                    try
                    {
                        item.d(item.state);
                    }
                    catch (Exception e)
                    {
                        onError(e);
                    }
                    afterEach();
                }
            }
            finally
            {
                ThreadId = -1;
                SetSynchronizationContext(old);
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly UiLoop _loop;

        public PlatformServices(UiLoop loop)
        {
            _loop = loop;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _loop.ThreadId;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        // Android's default text sizes in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            new HttpClient().GetStreamAsync(uri, cancellationToken);

        // Only images loaded from a URI use the app's isolated store; this app loads none.
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated store on this stand-in");

        public void OpenUriAction(Uri uri) => Console.Error.WriteLine("(the phone would open " + uri + ")");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(__ =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }, null), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        // No native view measures itself here; every view asks for one line of a phone's width.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 360), 40));
    }

    class LoopTicker : Ticker
    {
        readonly UiLoop _loop;
        Timer _timer;

        public LoopTicker(UiLoop loop)
        {
            _loop = loop;
        }

        protected override void EnableTimer() =>
            _timer = new Timer(_ => _loop.Post(__ => SendSignals(-1), null), null, 0, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    // A phone of 360 x 640 density-independent pixels at 3x.
    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties: kept for as long as this host runs.
    public class PropertiesStore : IDeserializer
    {
        static IDictionary<string, object> s_saved = new Dictionary<string, object>();

        public static void Clear() => s_saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(s_saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            s_saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }
}
