/*
 * Supplies FemNetController's helper objects: per-index workers and hand-written iterators that
 * Unity runs as coroutines. The workers capture shared arrays so that a loop can fill one vertex,
 * one feature row or one grid column per call. Loading goes through StatusUpdateRoutine. It waits
 * on the coroutine from Owner.RunBuildSequence, reads Owner.downloadFailed, then polls
 * RunSimulationAsync until its three weight loaders finish. BuildSequenceIterator sends six
 * downloads at once and shows their mean progress on the first 60% of the bar. It clears
 * downloadFailed before starting and sets it for any request that does not succeed, and
 * StatusUpdateRoutine reads the flag only after that coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class FemNetController : MonoBehaviour
{
    /// <summary>
    /// Holds one shared instance whose methods match the signatures of the static delegate slots;
    /// nothing in this class assigns a slot, so invoking one is only valid once some code has
    /// stored a delegate in it.
    /// </summary>
    [Serializable]
    private sealed class DelegateCache
    {
        public static readonly DelegateCache Instance = new DelegateCache();

        /// <summary>
        /// Each slot's signature matches one instance method below, for example ProgressSelector
        /// with GetProgress and NotDoneSelector with IsNotDone.
        /// </summary>
        public static Func<UnityWebRequest, float> ProgressSelector;
        public static Func<UnityWebRequest, bool> NotDoneSelector;
        public static Converter<double, string> DoubleFormatter;
        public static Func<List<Vector3>, int> VertexCountSelector;
        public static Func<float, float> AbsDeviationSelectorA;
        public static Func<float, float> SignedDeviationSelectorA;
        public static Func<float, float> AbsDeviationSelectorB;
        public static Func<float, float> SignedDeviationSelectorB;
        public static Func<float, float> AbsDeviationSelectorC;
        public static Func<string, string> IdentitySelector;
        public static Func<IGrouping<string, string>, string> GroupKeySelector;
        public static Func<IGrouping<string, string>, int> GroupCountSelector;

        internal float GetProgress(UnityWebRequest request)
        {
            // Returns downloadProgress as is, so averaging it over several requests gives an
            // overall figure like the one BuildSequenceIterator computes.
            return request.downloadProgress;
        }

        internal bool IsNotDone(UnityWebRequest request)
        {
            // Negated so it reads as "still running": it is true for every request that has not
            // finished.
            return !request.isDone;
        }

        internal string ToText(double value)
        {
            // Uses the current thread culture, so the decimal separator depends on it; 1.5 may
            // come out as "1,5".
            return value.ToString();
        }

        internal int CountVertices(List<Vector3> vertices)
        {
            return vertices.Count;
        }

        internal float ComputeAbsDeviation(float value)
        {
            // Measures distance from the centre value 5, the same level DisplacementBuild
            // subtracts from heights: 3 gives 2 and 7.5 gives 2.5.
            return Math.Abs(value - 5f);
        }

        internal float ComputeSignedDeviation(float value)
        {
            // Keeps the sign, so values below 5 come out negative: 3 gives -2 and 8 gives 3.
            return value - 5f;
        }

        /// <summary>
        /// Same formula as ComputeAbsDeviation and ComputeAbsDeviationThird.
        /// </summary>
        internal float ComputeAbsDeviationAlt(float value)
        {
            return Math.Abs(value - 5f);
        }

        /// <summary>
        /// Same formula as ComputeSignedDeviation.
        /// </summary>
        internal float ComputeSignedDeviationAlt(float value)
        {
            return value - 5f;
        }

        internal float ComputeAbsDeviationThird(float value)
        {
            return Math.Abs(value - 5f);
        }

        internal string Identity(string value)
        {
            return value;
        }

        internal string GetGroupKey(IGrouping<string, string> group)
        {
            return group.Key;
        }

        internal int CountGroup(IGrouping<string, string> group)
        {
            // Count() enumerates the group, so its cost grows with group size; paired with
            // GetGroupKey it yields each key with its number of occurrences.
            return group.Count();
        }
    }

    /// <summary>
    /// Captures one reference point so that DistanceTo can be passed as a key selector, for example
    /// to order points by straight-line distance from it.
    /// </summary>
    private sealed class DistanceSorter
    {
        public Vector3 ReferencePoint;

        internal float DistanceTo(Vector3 point)
        {
            return Vector3.Distance(ReferencePoint, point);
        }
    }

    /// <summary>
    /// Captures the arrays one displacement pass needs so FillVertex can be called once per vertex
    /// index; Points, Values, Colors and Positions must each reach the highest index used.
    /// </summary>
    private sealed class DisplacementBuild
    {
        public double[][] Features;
        public Vector3[] Points;
        public float HeightScale;
        public FemNetController Owner;
        public List<float> Values;
        public Color[] Colors;
        public Vector3[] Positions;

        /// <summary>
        /// Writes only slot index of Colors and Positions, so calls with different indices never
        /// touch the same element. Height is recentred on 5 and scaled while x and z pass through:
        /// y = 7 with HeightScale 2 gives 4, and y = 3 gives -4.
        /// </summary>
        internal void FillVertex(int index)
        {
            Vector3 position = new Vector3(Points[index].x, (Points[index].y - 5f) * HeightScale, Points[index].z);
            // The full Values list goes along with the vertex's own value, so the colour is judged
            // against the whole set of values.
            Color color = Owner.GetContourColor(Values[index], Values);
            Colors[index] = color;
            Positions[index] = position;
        }
    }

    /// <summary>
    /// Turns one centre point into a feature row stored at Features[index - Offset]. The row holds
    /// offsets to vertices gathered from every window, a scaled MinDistanceToPolygon result, and
    /// the raw centre coordinates.
    /// </summary>
    private sealed class FeatureBuilder
    {
        public FemNetController Owner;
        public Vector3[][] Windows;
        public Vector3[] Centers;
        public List<Vector3> Samples;
        public double[][] Features;
        public int Offset;

        internal void BuildFeatures(int index)
        {
            double[] features = new double[Owner.sampleCount];
            List<Vector3> nearest = new List<Vector3>();

            // One candidate per window: the vertex FindNearestVertexByIndex returns for the centre
            // with index 0, so nearest ends up holding Windows.Length points.
            for (int w = 0; w < Windows.Length; w++)
            {
                Vector3 point = Owner.FindNearestVertexByIndex(Windows[w], Centers[index], 0);
                nearest.Add(point);
            }

            Vector3[] nearestPoints = nearest.ToArray();

            // Eight pairs fill slots 0 to 15, querying the candidate list with index 0, 2, 4 and
            // so on up to 14.
            for (int n = 0; n < 16; n += 2)
            {
                try
                {
                    Vector3 point = Owner.FindNearestVertexByIndex(nearestPoints, Centers[index], n);
                    float pointX = point.x;
                    float pointZ = point.z;
                    float centerX = Centers[index].x;
                    float centerZ = Centers[index].z;

                    // Each value is the gap between absolute coordinates divided by 10 and rounded
                    // to 3 places: point x -12 and centre x 7 give |12 - 7| / 10 = 0.5.
                    features[n] = Math.Round((double)(Math.Abs(Math.Abs(pointX) - Math.Abs(centerX)) / 10f), 3);
                    features[n + 1] = Math.Round((double)(Math.Abs(Math.Abs(pointZ) - Math.Abs(centerZ)) / 10f), 3);
                }
                catch
                {
                    // If the lookup or either write throws, both slots of the pair are set to 0
                    // and the loop moves to the next n rather than abandoning the row.
                    features[n] = 0d;
                    features[n + 1] = 0d;
                }
            }

            // The centre is flattened to y = 0 before measuring, so only its horizontal position
            // counts; the distance is divided by 5 and rounded to 3 places, so 2.5 becomes 0.5.
            features[16] = Math.Round((double)(Owner.MinDistanceToPolygon(new Vector3(Centers[index].x, 0f, Centers[index].z), Samples) / 5f), 3);
            // Slots 17 and 18 hold the raw centre x and z; CpuPredictor copies these two slots
            // into each result so that a prediction can be placed back at its point.
            features[17] = Centers[index].x;
            features[18] = Centers[index].z;
            // Offset lets the index range start above zero while the block is stored from slot 0:
            // Offset 100 and index 105 write Features[5].
            Features[index - Offset] = features;
        }
    }

    /// <summary>
    /// Samples a regular grid column by column. Each cell takes its colour from the nearest sample
    /// point, or white when none is close, and the cell's column, row and colour are appended at
    /// the shared cursor.
    /// </summary>
    private sealed class GridColorSampler
    {
        public double OriginX;
        public double Width;
        public double StepX;
        public double OriginZ;
        public double Depth;
        public double StepZ;
        public FemNetController Owner;
        public Vector3[] Samples;
        public List<float> Values;
        public int[] XIndices;
        /// <summary>
        /// Shared write position across FillColumn calls. It must start at 0, and the arrays need
        /// room for Count entries per column. It is a plain increment, so calls must run one after
        /// another.
        /// </summary>
        public int cursor;
        public int[] ZIndices;
        public Color[] Colors;
        public int Count;

        internal void FillColumn(int column)
        {
            for (int row = 0; row < Count; row++)
            {
                // Cells start at the left x edge and the far z edge, then step toward larger x and
                // smaller z. OriginX 0, Width 10, StepX 1 and column 3 give x = -2; OriginZ 0,
                // Depth 10, StepZ 1 and row 4 give z = 1.
                Vector3 cell = new Vector3((float)OriginX - (float)Width / 2f + (float)(column * StepX), 0f, (float)OriginZ + (float)Depth / 2f - (float)(row * StepZ));
                Vector3 nearest = Owner.FindNearestVertexByIndex(Samples, cell, 0);
                // The sample is flattened to y = 0 so that the 0.7 test compares horizontal
                // distance only; its own y is still used for the colour lookup.
                Vector3 flat = new Vector3(nearest.x, 0f, nearest.z);
                Color color;

                if (Vector3.Distance(cell, flat) < 0.7f)
                {
                    color = Owner.GetContourColor(nearest.y, Values);
                }
                else
                {
                    // A cell whose nearest sample lies 0.7 or more away horizontally is painted
                    // white.
                    color = Color.white;
                }

                XIndices[cursor] = column;
                ZIndices[cursor] = row;
                Colors[cursor] = color;
                cursor++;
            }
        }
    }

    /// <summary>
    /// Coroutine that downloads Url into a file under Owner.StorageDirectory, named from
    /// FileNamePrefix plus a fixed suffix. State 0 starts the request, 1 resumes after it, and -1
    /// means running or finished.
    /// </summary>
    private sealed class DownloadFileRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;
        private object current;
        public FemNetController Owner;
        public string FileNamePrefix;
        public string Url;

        public DownloadFileRoutine(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    string localFilePath = Path.Combine(Owner.StorageDirectory, FileNamePrefix + BarKeys.StringTable.qe());
                    UnityWebRequest webRequest = UnityWebRequest.Get(Url);
                    // DownloadHandlerFile streams the body straight to disk; removeFileOnAbort
                    // deletes the partly written file if the request is aborted.
                    webRequest.downloadHandler = new DownloadHandlerFile(localFilePath)
                    {
                        removeFileOnAbort = true
                    };
                    // Yielding the UnityWebRequestAsyncOperation makes Unity resume this routine
                    // only once the request has finished; the next step just ends the routine.
                    current = webRequest.SendWebRequest();
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    return false;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            // A finished routine cannot be restarted; a new instance constructed with state 0 is
            // needed instead.
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }

    /// <summary>
    /// Same single-request download pattern as DownloadFileRoutine, except the URL comes from the
    /// string table and the file is written under Application.persistentDataPath with FileName in
    /// its name.
    /// </summary>
    private sealed class DataLoadRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;
        private object current;
        public string FileName;

        public DataLoadRoutine(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    string fileUrl = BarKeys.StringTable.qc();
                    // The path is built by plain concatenation, so any separators between the
                    // persistent data folder and FileName must come from the string-table pieces.
                    string localPath = Application.persistentDataPath + BarKeys.StringTable.qd() + FileName + BarKeys.StringTable.qe();

                    UnityWebRequest request = new UnityWebRequest(fileUrl);
                    // The request is built with new UnityWebRequest, so its method and download
                    // handler are set by hand here rather than by a helper such as
                    // UnityWebRequest.Get.
                    request.method = BarKeys.StringTable.qf();
                    DownloadHandlerFile handler = new DownloadHandlerFile(localPath);
                    handler.removeFileOnAbort = true;
                    request.downloadHandler = handler;

                    // Start the download
                    current = request.SendWebRequest();
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    return false;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }

    /// <summary>
    /// Coroutine for the download phase: it sends six requests and polls them every frame while
    /// moving the bar from 0 to 0.6. Afterwards it logs each unsuccessful request and sets
    /// Owner.downloadFailed.
    /// </summary>
    private sealed class BuildSequenceIterator : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;
        private object current;
        public FemNetController Owner;
        private List<UnityWebRequest> Requests;

        public BuildSequenceIterator(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    // Cleared before any request starts so a failure from an earlier run does not
                    // carry over.
                    Owner.downloadFailed = false;

                    // Add UnityWebRequests to a list
                    Requests = new List<UnityWebRequest>
                    {
                        Owner.CreateDownloadRequest(BarKeys.StringTable.tz(), BarKeys.StringTable.ua()),
                        Owner.CreateDownloadRequest(BarKeys.StringTable.ub(), BarKeys.StringTable.uc()),
                        Owner.CreateDownloadRequest(BarKeys.StringTable.ud(), BarKeys.StringTable.ue()),
                        Owner.CreateDownloadRequest(BarKeys.StringTable.uf(), BarKeys.StringTable.ug()),
                        Owner.CreateDownloadRequest(BarKeys.StringTable.uh(), BarKeys.StringTable.ui()),
                        Owner.CreateDownloadRequest(BarKeys.StringTable.uj(), BarKeys.StringTable.uk())
                    };

                    // Start all requests
                    foreach (UnityWebRequest request in Requests)
                    {
                        // The returned operations are not yielded; all six run at once and the
                        // polling below checks them.
                        request.SendWebRequest();
                    }
                    // break rather than return, so the first progress check happens in the same
                    // call that sent the requests.
                    break;
                case 1:
                    state = -1;
                    break;
                default:
                    return false;
            }

            // Track progress
            if (Requests.Any(a => !a.isDone))
            {
                // Mean progress scaled into the first 60% of the bar. With six requests, three
                // finished at 1 and three at 0.5, the mean is 4.5 / 6 = 0.75 and the bar shows
                // 0.45.
                float overallProgress = Requests.Sum(a => a.downloadProgress) / Requests.Count;

                Owner.progressBar.fillAmount = overallProgress * 0.6f;
                // Yielding null resumes on the next frame, re-entering at case 1 to repeat the
                // check.
                current = null;
                state = 1;
                return true;
            }

            // Ensure all requests are completed
            foreach (UnityWebRequest request in Requests)
            {
                // A failed download is logged and flagged, and the next phase does not import.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Owner.downloadFailed = true;
                    Debug.LogError(BarKeys.StringTable.ul() + request.url + BarKeys.StringTable.um() + request.error);
                }
            }
            // Ends whether or not any request failed; callers learn the outcome only from
            // Owner.downloadFailed.
            return false;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }

    /// <summary>
    /// Builds the state machine by hand. It behaves like an async method awaiting Task.WhenAll over
    /// three Task.Run calls, so the returned Task completes or faults once all three loaders
    /// finish.
    /// </summary>
    private Task RunSimulationAsync()
    {
        ParallelTaskStateMachine stateMachine = default(ParallelTaskStateMachine);
        stateMachine.builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// state is -1 before the first step, 0 while waiting on the combined task, and -2 once the
    /// task has a result or an exception.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ParallelTaskStateMachine : IAsyncStateMachine
    {
        public int state;
        public AsyncTaskMethodBuilder builder;
        public FemNetController Owner;
        private TaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            FemNetController owner = Owner;
            try
            {
                TaskAwaiter taskAwaiter;
                if (state != 0)
                {
                    // The three loaders run on thread-pool threads at the same time, so they must
                    // not call Unity APIs limited to the main thread and must not write the same
                    // fields.
                    taskAwaiter = Task.WhenAll(new Task[]
                    {
                        Task.Run(new Action(owner.LoadNetworkWeights)),
                        Task.Run(new Action(owner.LoadMxNetworkWeights)),
                        Task.Run(new Action(owner.LoadMyNetworkWeights))
                    }).GetAwaiter();

                    // If the combined task is still running, the awaiter is stored and the builder
                    // schedules MoveNext to run again with state 0 when it finishes.
                    if (!taskAwaiter.IsCompleted)
                    {
                        state = 0;
                        awaiter = taskAwaiter;
                        builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    taskAwaiter = awaiter;
                    awaiter = default(TaskAwaiter);
                    state = -1;
                }
                // GetResult rethrows the exception of a faulted loader; the catch then faults the
                // returned Task instead of completing it.
                taskAwaiter.GetResult();
            }
            catch (Exception exception)
            {
                state = -2;
                builder.SetException(exception);
                return;
            }
            state = -2;
            builder.SetResult();
        }

        /// <summary>
        /// Forwarded so the builder can keep a boxed copy of this struct when the method first
        /// suspends.
        /// </summary>
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Top-level loading coroutine: it waits for the build sequence and stops on a download
    /// failure. It then runs weight loading off the main thread, polls it each frame, and finally
    /// marks the bar complete.
    /// </summary>
    private sealed class StatusUpdateRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;
        private object current;
        public FemNetController Owner;
        private Task pending;

        public StatusUpdateRoutine(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    // Yielding the Coroutine returned by StartCoroutine makes this routine wait
                    // until RunBuildSequence has fully finished, so downloadFailed is final when
                    // case 1 reads it.
                    current = Owner.StartCoroutine(Owner.RunBuildSequence());
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    if (Owner.downloadFailed)
                    {
                        Owner.ReportDownloadFailure();
                        return false;
                    }
                    // The bar is pinned at 0.6, where the download phase ends, before weight
                    // loading starts in the background.
                    Owner.statusText.text = BarKeys.StringTable.un();
                    Owner.progressBar.fillAmount = 0.6f;
                    pending = Owner.RunSimulationAsync();
                    break;
                case 2:
                    state = -1;
                    break;
                default:
                    return false;
            }

            // A Task cannot be yielded to Unity directly, so its completion is polled once per
            // frame through yield null and state 2.
            if (!pending.IsCompleted)
            {
                current = null;
                state = 2;
                return true;
            }

            if (pending.Exception != null)
            {
                // A faulted task is logged and the bar turns red, not green.
                Debug.LogException(pending.Exception);
                Owner.ReportDownloadFailure();
                return false;
            }

            // Reached only when the task finished without an exception; this is the one place in
            // the routine where the download button is enabled.
            Owner.progressBar.fillAmount = 1f;
            Owner.progressBar.color = Color.green;
            Owner.statusText.text = BarKeys.StringTable.uo();
            Owner.downloadButton.interactable = true;
            return false;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }

    /// <summary>
    /// Waits half a second, then reads two numbers from the name of Target's first child and hands
    /// them to SetScaleLabels.
    /// </summary>
    private sealed class ChildNameParser : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;
        private object current;
        public GameObject Target;
        public FemNetController Owner;

        public ChildNameParser(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    // The wait comes before the name is read, so the child only has to exist half
                    // a second after the routine starts.
                    current = new WaitForSeconds(0.5f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    // Throws if Target has no child; with fewer than two ';'-separated parts,
                    // test[1] throws and the coroutine stops.
                    List<string> test = Target.transform.GetChild(0).name.Split(';').ToList();

                    // Commas become points and parsing uses the invariant culture, so "12,5;3.75"
                    // gives 12.5 and 3.75 under any system locale.
                    float vall = float.Parse(test[0].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat);
                    float vall2 = float.Parse(test[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat);

                    // Arguments go in reverse order, second number first, so the example passes
                    // 3.75 and then 12.5.
                    Owner.SetScaleLabels(vall2, vall);
                    return false;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }
}
