/*
 * Runs two native tone-mapping routines in parallel by splitting each call across nbProc workers,
 * each started through a delegate's BeginInvoke and given its own index plus the worker count.
 * Each worker pins the shared managed arrays and passes raw pointers to InteropPM, recording any
 * exception in its own slot instead of letting it escape. The public methods start every worker,
 * poll the stored IAsyncResult handles until all have completed, and then merge the recorded
 * exceptions into one QuarevelException. Both public methods reuse the same results and
 * processExceptions arrays, which are sized once by the constructor.
 */
using System;
using System.Text;


using Quarevel.Utils;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using AldeFen.Utils;

namespace AldeFen.Processing
{
    public class ProcessThreader : IDisposable
    {
        /// <summary>
        /// One slot per worker index, written only by the worker with that idxProc and read by
        /// CheckForErrors once all workers have completed, so the slots need no lock.
        /// </summary>
        private volatile System.Exception[] processExceptions;
        /// <summary>
        /// Completion handles from BeginInvoke, one per worker index, overwritten by each public
        /// call and polled by WaitForThreads.
        /// </summary>
        private IAsyncResult[] results;

        /// <summary>
        /// Uses one worker per processor count reported by RegistryAccess.
        /// </summary>
        public ProcessThreader()
            : this(RegistryAccess.NumberOfProcessors)
        {
        }

        private int nbProc = 1;
        /// <summary>
        /// nbProc sizes both arrays; with 0 the arrays are empty, so the public methods start
        /// nothing and return at once, while a negative value makes the array creation throw.
        /// </summary>
        public ProcessThreader(int nbProc)
        {
            this.nbProc = nbProc;
            processExceptions = new Exception[this.nbProc];//To Know if one passage crashed in the thread
            // A null slot means the worker with that index has not failed.
            for (int i = 0; i < this.nbProc; i++)
                processExceptions[i] = null;
            results = new IAsyncResult[this.nbProc];
        }

        /// <summary>
        /// Matches ToneMapSimpleThreaded exactly so BeginInvoke can run it asynchronously with the
        /// same arguments.
        /// </summary>
        delegate void ToneMapSimpleThreadedDelegate(
                int isBatch,
                int width,
                int height,
                    int spp,
                    int rowStrideOut,
                        float adapt,
                        float exponent,
                        float factor,
                        float whiteValue,
                        float blackValue,
                        int colorTemp,
                        int colorSaturation,
                        int bpsOut,
                        float[] pixDim,
                        float[] expLut,
                        byte[] inHdrImage,
                        int[] histogram,
                        byte[] outLdrImage,
                        int idxProc,
                        int nbProc);
        private void ToneMapSimpleThreaded(
                int isBatch,
                int width,
                int height,
                    int spp,
                    int rowStrideOut,
                        float adapt,
                        float exponent,
                        float factor,
                        float whiteValue,
                        float blackValue,
                        int colorTemp,
                        int colorSaturation,
                        int bpsOut,
                        float[] pixDim,
                        float[] expLut,
                        byte[] inHdrImage,
                        int[] histogram,
                        byte[] outLdrImage,
                        int idxProc,
                        int nbProc)
        {
            unsafe
            {
                // Pinning keeps the garbage collector from moving the arrays while native code
                // holds their addresses; every worker pins the same arrays at the same time, and
                // the pins last only until the native call returns.
                fixed (float* pPixDim = pixDim, pExpLut = expLut)
                fixed (byte* pInHdrImage = inHdrImage, pOutLdrImage = outLdrImage)
                fixed (int* pHistogram = histogram)
                {
                    // The exception must be caught here because EndInvoke is never called, so an
                    // exception escaping the delegate would never reach the caller.
                    try
                    {
                        InteropPM.ToneMapSimpleThreaded(
                            isBatch,
                            width, height, spp,
                            rowStrideOut,
                            adapt, exponent, factor,
                            whiteValue, blackValue,
                            colorTemp, colorSaturation,
                            bpsOut,
                            pPixDim, pExpLut,
                            pInHdrImage, pHistogram, pOutLdrImage,
                            idxProc, nbProc);
                    }
                    catch (Exception e)
                    {
                        // Writing only to this worker's own index keeps workers from overwriting
                        // each other's failures.
                        processExceptions[idxProc] = e;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks until all nbProc workers finish. It throws a QuarevelException if any of them
        /// failed.
        /// </summary>
        public void ToneMapSimple(
                int isBatch,
                int width,
                int height,
                    int spp,
                    int rowStrideOut,
                        float adapt,
                        float exponent,
                        float factor,
                        float whiteValue,
                        float blackValue,
                        int colorTemp,
                        int colorSaturation,
                        int bpsOut,
                        float[] pixDim,
                        float[] expLut,
                        byte[] inHdrImage,
                        int[] histogram,
                        byte[] outLdrImage)
        {
            MiscUtils.TraceMsg("About to start {0} process for TMS", nbProc);
            for (int i = 0; i < nbProc; ++i)
            {
                ToneMapSimpleThreadedDelegate toneMapThreaded = new ToneMapSimpleThreadedDelegate(ToneMapSimpleThreaded);
                // Every worker gets the same arrays and differs only in i, passed as idxProc next
                // to nbProc so the native routine can tell workers apart; callback and state are
                // null because completion is polled instead.
                results[i] = toneMapThreaded.BeginInvoke(
                        isBatch,
                        width, height, spp,
                        rowStrideOut,
                        adapt, exponent, factor,
                        whiteValue, blackValue,
                        colorTemp, colorSaturation,
                        bpsOut,
                        pixDim, expLut,
                        inHdrImage, histogram, outLdrImage,
                        i, nbProc,
                        null, null);
                MiscUtils.TraceMsg("process TMS #{0} started", i);
            }

            // Waiting must come first: a worker's exception slot is only final once its call has
            // completed, so checking earlier could miss a failure.
            WaitForThreads();
            CheckForErrors();
        }


        delegate void ToneMapStep3ThreadedDelegate(
                  int docType,
                  int width, int height, int spp,
                  int rowStrideOut,
                  int[] tmParam,
                  int ldrBits,
                  float[] lumParam,
                  float[] expLut,
                  float[] camCurve,
                  byte[] pImage,
                  float[] map,
                  int[] histo,
                  byte[] resLdrImage,
                  int idxProc, int nbProc);
        private void ToneMapStep3Threaded(
                  int docType, 
                  int width, int height, int spp,
                  int rowStrideOut,
                  int[] tmParam,
                  int ldrBits,
                  float[] lumParam,
                  float[] expLut,
                  float[] camCurve,
                  byte[] pImage,
                  float[] map,
                  int[] histo,
                  byte[] resLdrImage,
                  int idxProc, int nbProc)
        {
            unsafe
            {
                fixed (float* pLumParam = lumParam, pExpLut = PreCalculated.Instance.GetExpLut(), plCamCurve = camCurve, plLumMapping = map)
                fixed (byte* pPImage = pImage, pResLdrImage = resLdrImage)
                fixed (int* plTmParam = tmParam, pHisto = histo)
                {
                    try
                    {
                        // Same pattern as the simple path: pointers stay valid only inside the
                        // fixed block, and a failure is stored under idxProc for CheckForErrors.
                        InteropPM.ToneMapStep3Threaded(
                                    docType,
                                    width, height, spp,
                                    rowStrideOut,
                                    plTmParam,
                                    ldrBits,
                                    pLumParam,
                                    pExpLut,
                                    plCamCurve,
                                    pPImage,
                                    plLumMapping,
                                    pHisto,
                                    pResLdrImage,
                                    idxProc, nbProc);
                    }
                    catch (Exception e)
                    {
                        processExceptions[idxProc] = e;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks until all nbProc workers finish. It throws a QuarevelException if any of them
        /// failed.
        /// </summary>
        public void ToneMapStep3(
                  int docType,
                  int width, int height, int spp,
                  int rowStrideOut,
                  int[] tmParam,
                  int ldrBits,
                  float[] lumParam,
                  float[] expLut,
                  float[] camCurve,
                  byte[] pImage,
                  float[] map,
                  int[] histo,
                  byte[]  resLdrImage)
        {
            MiscUtils.TraceMsg("About to start {0} process for TM3", nbProc);
            for (int i = 0; i < nbProc; ++i)
            {
                ToneMapStep3ThreadedDelegate toneMapThreaded = new ToneMapStep3ThreadedDelegate(ToneMapStep3Threaded);
                // Starts worker i with the same shared arrays; with nbProc = 4, indices 0 to 3 run
                // while this thread goes on to WaitForThreads.
                results[i] = toneMapThreaded.BeginInvoke(
                        docType,
                        width, height, spp,
                        rowStrideOut,
                        tmParam,
                        ldrBits,
                        lumParam,
                        expLut,
                        camCurve,
                        pImage,
                        map,
                        histo,
                        resLdrImage,
                        i,nbProc,
                        null,null);
                MiscUtils.TraceMsg("process TM3 #{0} started", i);
            }

            WaitForThreads();
            CheckForErrors();
        }

        /// <summary>
        /// Scans every handle and repeats the whole scan while any is incomplete; for example, with
        /// three workers where #1 is still running, bLoop becomes true and the pass restarts. It
        /// does not sleep or block on a wait handle, so the calling thread stays busy until the
        /// last worker finishes.
        /// </summary>
        private void WaitForThreads()
        {
            bool bLoop = true;
            while (bLoop)
            {
                bLoop=false;
                for (int i = 0; i < nbProc; ++i)
                    if (!results[i].IsCompleted)
                    {
                        bLoop = true;
                    }
            }
        }

        /// <summary>
        /// Check if an error happened in threads when TM was executed
        /// and throw an exception if that's the case.
        /// </summary>
        private void CheckForErrors()
        {
            // Collects every failed worker into one message while keeping the lowest-indexed
            // failure as the inner exception; if workers 1 and 3 fail, the message has two
            // sections and the inner exception is worker 1's.
            StringBuilder sb = new StringBuilder("");
            Exception firstFoundException = null;
            for (int i = 0; i < nbProc; i++)
            {
                Exception foundException = processExceptions[i];
                if (foundException != null)
                {
                    if (firstFoundException == null)
                        firstFoundException = foundException;
                    MiscUtils.TraceMsg("Thread #{0} for TM simple got following exception:\n{1}",i,processExceptions[i]);

                        sb.Append(String.Format("Got Tone Mapping exception on thread {0}:\n{1}", i, foundException));
                }
            }
            // An empty builder means no slot held an exception, so the method returns normally.
            if (sb.Length > 0)
                throw new QuarevelException(sb.ToString(), firstFoundException);
        }

        #region IDisposable Membres

        /// <summary>
        /// Only drops the references to the two arrays; it does not wait for or stop workers, and
        /// the instance cannot run further tone mapping afterwards because both arrays are gone.
        /// </summary>
        public void Dispose()
        {
            if (results != null)
                results = null;
            if (processExceptions != null)
                processExceptions = null;
        }

        #endregion
    }
}
