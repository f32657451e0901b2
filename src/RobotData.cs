/*
 * Schedules one robot's visits with three paused DOTween timers held by a single lazily created
 * instance. Start waits robotFirstInTime seconds before the first arrival. Each arrival dispatches
 * "robotEnter" and waits robotStayTime before leaving, and each departure dispatches "robotLeave"
 * and waits a repeat interval before the next arrival. The repeat interval depends on isSpeedUp,
 * which SetSpeedUpState changes by rebuilding the repeat timer.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Shared timing and display settings; durations are in seconds and the dictionaries are keyed by
/// speed-up type.
/// </summary>
public class RobotConfig
{
	public static int robotFirstInTime = 60;
	public static int robotStayTime = 30;        // 机器人停留时间
	public static int robotRepeatInterval = 100;     // 有增速效果 重复间隔
	public static int robotNoEffectRepeatInterval = 30;   // 无增速效果 重复间隔
	/// <summary>
	/// How long each speed-up lasts in seconds; WareHouseData sizes its expiry timers from these
	/// values.
	/// </summary>
	public static Dictionary<RobotTimeScaleType, int> robotLastTime = new Dictionary<RobotTimeScaleType, int>(){
		{ RobotTimeScaleType.Normal, 60},
		{ RobotTimeScaleType.Video, 90},
		{ RobotTimeScaleType.Diamond, 150} };
	public static Dictionary<RobotTimeScaleType, Color> robotColor = new Dictionary<RobotTimeScaleType, Color>(){
		{RobotTimeScaleType.Normal,new Color(123f/255f, 1f, 33f/255f)},
		{RobotTimeScaleType.Video, new Color(33f/255f, 225f/255f, 1f) },
		{RobotTimeScaleType.Diamond,new Color(194f/255f, 0.29f, 1) } };
	public static Dictionary<RobotTimeScaleType, string> robotText = new Dictionary<RobotTimeScaleType, string>(){
		{ RobotTimeScaleType.Normal, "X2"},
		{ RobotTimeScaleType.Video, "X3"},
		{ RobotTimeScaleType.Diamond, "X4"} };
	public static Dictionary<RobotTimeScaleType, float> robotInterval = new Dictionary<RobotTimeScaleType, float>(){
		{ RobotTimeScaleType.Normal, .5f},
		{ RobotTimeScaleType.Video, .25f},
		{ RobotTimeScaleType.Diamond, .2f}
	};
}
public class RobotData
{
	private static RobotData _instance = null;

	private bool isStarted;   //在运营中
	private bool hasRobot; //已经有机器人了
	private bool isSpeedUp;

	private Sequence startSeq;      // 起始动画  
	private Sequence runningSeq;    // 持续动画 
	private Sequence repeatSeq;    // 重复时间起始动画 

	private RobotData()
	{
		_init();
	}
	public static RobotData Instance()
	{
		if (_instance == null)
		{
			_instance = new RobotData();
		}
		return _instance;
	}

	private void _init()
	{
		startSeq = _initStartSeq();
		runningSeq = _initRunningSeq();
		repeatSeq = _initRepeatSeq();
	}

	private Sequence _initStartSeq()
	{
		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(RobotConfig.robotFirstInTime);
		seq.AppendCallback(() =>
		{
			StartRobot();
		});
		// With auto-kill off, the timers survive finishing, so Restart and Goto can replay them.
		seq.SetAutoKill(false).Pause();
		return seq;
	}
	private Sequence _initRunningSeq()
	{
		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(RobotConfig.robotStayTime);
		seq.AppendCallback(() =>
		{
			RemoveRobot();
		});
		seq.SetAutoKill(false).Pause();
		return seq;
	}

	private Sequence _initRepeatSeq()
	{
		Sequence seq = DOTween.Sequence();
		// The interval is read only once, here, so a change to isSpeedUp takes effect only when
		// this sequence is rebuilt.
		seq.AppendInterval(isSpeedUp ? RobotConfig.robotRepeatInterval : RobotConfig.robotNoEffectRepeatInterval);
		seq.AppendCallback(() =>
		{
			StartRobot();
		});
		seq.SetAutoKill(false).Pause();
		return seq;
	}

	public void Start()
	{
		// Ignored until the save's GuideId reaches 6; isStarted stops a second call from
		// restarting the first-arrival wait.
		if (GameSave.Instance().saveData.GuideId < 6) { return; }
		if (!isStarted)
		{
			isStarted = true;
			startSeq.Restart();
		}
	}
	// 资金转移机器人来了
	private void StartRobot()
	{
		hasRobot = true;
		EventManager.Instance().Dispatch("robotEnter");
		runningSeq.Restart();
	}
	// 资金转移机器人走了
	public bool RemoveRobot()
	{
		// Returns false and does nothing without a robot; otherwise clears the flag, stops the
		// stay timer and starts the repeat wait.
		if (hasRobot)
		{
			hasRobot = false;
			runningSeq.Pause();
			EventManager.Instance().Dispatch("robotLeave");
			repeatSeq.Restart();
			return true;
		}
		return false;
	}
	//资金转移机器人是否在场上
	public bool IsTransferRobotReady()
	{
		return hasRobot;
	}

	public void SetSpeedUpState(bool state)
	{
		// The old wait is killed; one under way goes on in the new one, which ends when the old
		// would have, or sooner when the new wait is shorter.
		float left = repeatSeq.IsPlaying() ? (isSpeedUp ? RobotConfig.robotRepeatInterval : RobotConfig.robotNoEffectRepeatInterval) - repeatSeq.Elapsed() : -1;
		isSpeedUp = state;
		repeatSeq.Kill();
		repeatSeq = _initRepeatSeq();
		// Switching from 30 to 100 s with 10 s elapsed leaves 20, so the new timer jumps to 80;
		// switching from 100 to 30 with 10 s elapsed leaves 90, and Max clamps the position to 0.
		if (left >= 0) repeatSeq.Goto(Mathf.Max(0, (isSpeedUp ? RobotConfig.robotRepeatInterval : RobotConfig.robotNoEffectRepeatInterval) - left), true);
	}

	// 停止
	public void Stop()
	{
		// All three timers are paused, not killed, so a later Start plays the first-arrival wait
		// again.
		isStarted = false;
		hasRobot = false;
		startSeq.Pause();
		runningSeq.Pause();
		repeatSeq.Pause();
	}
}
