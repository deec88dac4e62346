/*
 * Runs an application's frame loop on its own thread. Start calls OnStartApp and launches Run,
 * which calls Exec with the number of frames that have passed at the target rate. End sets a flag
 * so the loop stops, after which the loop thread calls the end callback. Timing comes from one
 * process-wide Stopwatch, also exposed as CurrentTime in milliseconds. Start, Sleep and the loop
 * share _thread, _run and _milliseconds under lock(this).
 */
using System.Diagnostics;
using System.Threading;
using com.garvilin.Common.Log;

namespace com.garvilin.WeatherTyping.game
{
  public abstract class ApplicationBase
  {
    private static Stopwatch _sw = Stopwatch.StartNew();

    public static long CurrentTime
    {
      get { return _sw.ElapsedMilliseconds; }
    }

    public delegate void EndCallback();

    private int _FPSRate;

    private long _fps = 0;

    private Thread _thread;

    private volatile bool _end;
    // Number of the loop that Start began last.
    private volatile int _run;

    public int FPSRate
    {
      get { return _FPSRate; }
      set { _FPSRate = value; }
    }

    public long FPS = 60;

    protected EndCallback _endCallback;

    public enum RotateType
    {
      PORTRATE,
      LANDSCAPE,
      NOTSPECIFIED
    }

    public enum SendTo
    {
      ALL_PLAYERS,
      EXCEPT_LOCAL
    }

    public ApplicationBase()
    {
    }

    protected abstract void OnInitApp();
    protected abstract void OnDestroyApp(EndCallback callback);
    protected abstract void OnStopApp();
    protected abstract void OnStartApp();
    protected abstract void Exec(int frames);

    public bool IsEnd()
    {
      return _end;
    }

    public void InitApp()
    {
      OnInitApp();
    }

    public void DestroyApp(EndCallback callback)
    {
      OnDestroyApp(callback);
    }

    public void Start()
    {
      LogWriter.Instance.Out("Application:Start start", LogWriter.LogLevel.levelNormal);
      OnStartApp();
      lock(this)
      {
        // After End, a loop that has not left yet sees a newer run number and stops by itself.
        if(_thread == null || _end)
        {
          _end = false;
          int run = ++_run;
          _thread = new Thread(() => Run(run));
          _thread.Start();
        }
      }
      LogWriter.Instance.Out("Application:Start end", LogWriter.LogLevel.levelNormal);
    }

    public void End(EndCallback callback)
    {
      LogWriter.Instance.Out("Application:End start", LogWriter.LogLevel.levelNormal);
      _endCallback = callback;
      _end = true;
      OnStopApp();
      LogWriter.Instance.Out("Application:End end", LogWriter.LogLevel.levelNormal);
    }

    public void Run(int run)
    {
      var lastTime = _sw.ElapsedMilliseconds;
      bool first = true;
      var interval = 32.0;
      // Starts the moving total at what 32 frames at FPS would take, for example (int)(32*1000/60)
      // = 533 ms at 60 FPS.
      var intervalTime = (int)(interval * 1000.0 / FPS);
      var seqBuffsF = 0.0;

      LogWriter.Instance.Out("Application thread start", LogWriter.LogLevel.levelNormal);

      while(!_end && run == _run)
      {
        long time = _sw.ElapsedMilliseconds;

        // milliseconds
        var fps = 1000 / FPS;
        // The frame period is 1000/FPS in whole milliseconds, 16 at 60 FPS, unless Sleep set a
        // one-off value, which is used for this frame and then cleared. FPSRate then divides the
        // period (2 gives 8 ms) or, when negative, multiplies it (-2 gives 32 ms).
        lock(this)
        {
          if(_milliseconds != 0)
          {
            fps = _milliseconds;
            _milliseconds = 0;
          }
        }

        // FPS値の調整
        if(FPSRate > 0)
        {
          fps /= FPSRate;
        }
        else if(FPSRate < 0)
        {
          fps *= -FPSRate;
        }

        // 理論値が実測値を超えたらスリープ
        if(lastTime + fps > time + 4)
        {
          // Sleeps only when more than 4 ms remain and wakes about 3 ms early. For example,
          // lastTime 100, time 105 and period 16 sleep 8 ms, and the loop then spins until the
          // period has passed.
          Thread.Sleep((int)(lastTime + fps - time - 3));
        }
        
        // 処理開始
        if(time - lastTime >= fps)
        {
          // FPS割り出し
          intervalTime = (int)(intervalTime * (1.0 - 1.0 / interval));
          // intervalTime loses 1/32 of itself each frame and adds the latest gap, so steady 16 ms
          // frames settle at 512 and give _fps = 32000/512 = 62.
          intervalTime += (int)(time - lastTime);

          if(!first)
          {
            _fps = (int)(interval * 1000 / intervalTime);
          }

          // 経過フレーム数算出
          seqBuffsF += (time - lastTime) / (1000.0 / FPS);

          // 処理時間調整
          lastTime = time;

          // 処理呼出し
          Exec((int)seqBuffsF);
          // Frames are counted in fractions: a 40 ms gap at 60 FPS adds 2.4, Exec gets 2, and 0.4
          // carries over to the next frame.
          seqBuffsF -= (int)seqBuffsF;
          first = false;
        }

      }

      // Cleared so a later Start can create a new thread, unless a newer loop has started.
      lock(this)
      {
        if(run == _run)
        {
          _thread = null;
        }
      }

      LogWriter.Instance.Out("Application thread end", LogWriter.LogLevel.levelNormal);

      // Runs on the loop thread after the loop exits, using whichever callback End stored last.
      if(_endCallback != null)
      {
        _endCallback();
      }
    }

    private int _milliseconds;

    // 次の処理までの時間
    public void Sleep(int milliseconds)
    {
      lock(this)
      {
        _milliseconds = milliseconds;
      }
    }

    // 実測FPS参照
    public long GetFPS()
    {
      return _fps;
    }
  }
}
