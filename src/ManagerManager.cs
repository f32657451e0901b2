/*
 * Owns every worker and director object and routes their lifecycle to production stages. Init
 * builds workers for each saved production line, then directors from data rows flagged On, then
 * VIP directors. Stage-bound directors are also indexed by stage id so they can be attached to a
 * stage later. Add, upgrade and money-ready calls resolve the stage index and raise the matching
 * callback for listeners. Global directors sit in their own dictionary and are started and stopped
 * together when a city is entered or left.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ManagerManager
{
    private static ManagerManager _instance = null;
    private Dictionary<string, WorkerData> _workerDic;
    private Dictionary<string, DirectorData> _directorDic;
    private List<DirectorData> _directorList;
    /// <summary>
    /// Stage id to bound directors; entries exist even for stages that are locked or not yet
    /// created, so AddExistDirectorsByStage can attach them later.
    /// </summary>
    private Dictionary<string, List<DirectorData>> _directorsByStage;
    private Dictionary<string, DirectorData> _globalDirectors;
    /// <summary>
    /// Ids of the two directors granted to VIP players.
    /// </summary>
    private readonly List<string> VIPDirectors;
    List<Sequence> globalSequenceList;

    /// <summary>
    /// Listeners receive the stage index and the manager; each call is preceded by a null check.
    /// </summary>
    public Action<int, ManagerData> OnAddManager;
    public Action<int, ManagerData> OnUpgradeManager;
    public Action<int, ManagerData> OnRemoveManager;
    public Action<int, ManagerData> OnManagerMoneyReady;
    public Action OnUpgradeWorkerPanel;

    private ManagerManager()
    {
        _workerDic = new Dictionary<string, WorkerData>();
        _directorDic = new Dictionary<string, DirectorData>();
        _directorList = new List<DirectorData>();
        _directorsByStage = new Dictionary<string, List<DirectorData>>();
        _globalDirectors = new Dictionary<string, DirectorData>();
        globalSequenceList = new List<Sequence>();

        VIPDirectors = new List<string>();
        VIPDirectors.Add("9998");
        VIPDirectors.Add("9999");
    }

    public static ManagerManager Instance()
    {
        if (_instance == null)
        {
            _instance = new ManagerManager();
        }
        return _instance;
    }

    public void Init()
    {
        // AddWorkersByStage dereferences the stage unconditionally, so StageManager must already
        // hold every saved production line.
        InitWorkerData();
        InitDirectorData();
        AddVIPDirectors();
    }
    

    private void InitWorkerData()
    {
        // 生产线相关worker数据
        Dictionary<string, Dictionary<string, object>> productData = GameSave.Instance().saveData.ProductList;
        foreach (KeyValuePair<string, Dictionary<string, object>> pair in productData)
        {
            string stageID = pair.Key;
            AddWorkersByStage(stageID);
        }
    }

    public void AddWorkersByStage(string stageId)
    {
        Dictionary<string, Dictionary<string, object>> workerData = GameSave.Instance().saveData.WorkerList;
        // 创建Worker
        ProductPipeline stage = StageManager.Instance().GetStage(stageId);
        // One worker per data row whose ProductPipeline equals stageId.
        List<Dictionary<string, string>> records = GameData.getRecords("Worker", new string[]{ "ProductPipeline", stageId });
        for (int i = 0; i < records.Count; i++)
        {
            string id = records[i]["ID"];
            WorkerData worker = new WorkerData();
            worker.Init(id);

            // 存档
            if (workerData.ContainsKey(id))
            {
                // A saved worker restores its level and joins the stage; an unsaved one starts at
                // level 0 and is kept only in the registries until it is hired.
                worker.SetData(workerData[id]);
                stage.AddManager(worker);
            }
            else
            {
                worker.SetData();
            }

            // 添加到city
            CityData city = CityManager.Instance().GetCity(stage.city);
            if (city != null)
            {
                city.AddWorker(worker);
            }
            // Dictionary.Add throws on a repeated worker id, so each stage can be passed here only
            // once.
            _workerDic.Add(id, worker);
        }
    }

    public WorkerData GetWorker(string id)
    {
        if (_workerDic.ContainsKey(id))
            return _workerDic[id];
        return null;
    }

    public void RemoveWorker(string id)
    {
        if (_workerDic.ContainsKey(id))
        {
            // Clear kills the worker's money sequence before the entry is dropped.
            _workerDic[id].Clear();
            _workerDic.Remove(id);
        }
    }

    private void InitDirectorData()
    {
        // Only rows with On equal to "1" become directors.
        List<Dictionary<string, string>> allDirectors = GameData.getRecords("Director", new string[] { "On", "1" });
        for (int i = 0; i < allDirectors.Count; i++)
        {
            //创建Director对象
            string id = allDirectors[i]["ID"];
            DirectorData director = new DirectorData();
            director.Init(id);
            _directorDic.Add(id, director);
            _directorList.Add(director);

            // Owned directors are bound and started: SpecialLast ones attach to their stages,
            // Global ones get no stage binding here.
            if (HasDirector(id))
            {
                switch (director.stageType)
                {
                    case DirectorStageType.SpecialLast:
                        AddDirectorByStage(director.stages, director);
                        break;
                    case DirectorStageType.Global:
                        break;
                }
                director.Start();
            }
        }
    }

    public void AddExistDirectorsByStage(string stageId)
    {
        DebugUtil.Log("add exist director" + stageId);
        // Attaches each indexed director to the stage and announces it with the stage's index;
        // stage ids with no entry do nothing.
        if (_directorsByStage.ContainsKey(stageId))
        {
            List<DirectorData> directorList = _directorsByStage[stageId];
            for (int i = 0; i < directorList.Count; i++)
            {
                ProductPipeline stage = StageManager.Instance().GetStage(stageId);
                stage.AddManager(directorList[i]);
                if (OnAddManager != null)
                {
                    OnAddManager(stage.index, directorList[i]);
                }
            }
        }
    }

    private void AddDirectorByStage(List<string> stages, DirectorData director)
    {
        for (int i = 0; i < stages.Count; i++)
        {
            string stageId = stages[i];
            // The index is built whether or not the stage exists; the director joins the live
            // stage only when it exists and is unlocked.
            if (_directorsByStage.ContainsKey(stageId))
            {
                _directorsByStage[stageId].Add(director);
            }
            else
            {
                List<DirectorData> list = new List<DirectorData>();
                list.Add(director);
                _directorsByStage.Add(stageId, list);
            }

            ProductPipeline stage = StageManager.Instance().GetStage(stageId);
            if (stage != null && !stage.IsLocked())
            {
                stage.AddManager(director);
            }
        }
    }

    public void AddVIPDirectors()
    {
        // Non-VIP players get none.
        if (!Player.Instance().VIP)
        {
            return;
        }

        for (int i = 0; i < VIPDirectors.Count; i++)
        {
            // A global VIP director already present is skipped, so calling again does not
            // duplicate it.
            if (_globalDirectors.ContainsKey(VIPDirectors[i]))
            {
                continue;
            }
            DirectorData director = new DirectorData();
            director.Init(VIPDirectors[i]);
            _directorList.Add(director);
            if (director.isGlobal)
            {
                _globalDirectors.Add(director.Id, director);
            }
            else
            {
                AddDirectorByStage(director.stages, director);
            }
        }
        // Only directors in _globalDirectors are started here.
        StartVIPdirectors();
    }

    public void StopVIPdirectors()
    {
        foreach (KeyValuePair<string, DirectorData> pair in _globalDirectors)
        {
            pair.Value.Stop();
        }
    }

    public void StartVIPdirectors()
    {
        foreach (KeyValuePair<string, DirectorData> pair in _globalDirectors)
        {
            pair.Value.Start();
        }
    }

    public bool HasDirector(string directorId)
    {
        // Ownership means presence in the saved DirectorList, not in the in-memory registries.
        Dictionary<string, Dictionary<string, object>> managerDirector = GameSave.Instance().saveData.DirectorList;
        if (managerDirector.ContainsKey(directorId))
        {
            return true;
        }
        return false;
    }

    public DirectorData GetDirector(int index)
    {
        // Indexes past the end wrap around: with 5 directors, index 7 returns the one at index 2.
        if (index >= _directorList.Count)
        {
            index = index % _directorList.Count;
        }
        return _directorList[index];
    }

    public List<DirectorData> GetDirectorList()
    {
        return _directorList;
    }

    /// <summary>
    /// Each listed stage that exists gets the time scale; unknown ids are ignored.
    /// </summary>
    public void ReduceMoneyInterval(List<string> stages, float timeScale)
    {
        for (int i = 0; i < stages.Count; i++)
        {
            ProductPipeline stage = StageManager.Instance().GetStage(stages[i]);
            if (stage != null)
            {
                stage.ReduceMoneyInterval(timeScale);
            }
        }
    }

    public DirectorData GetRandomDirectorNotOwn()
    {
        List<DirectorData> directors = new List<DirectorData>();
        for (int i = 0; i < _directorList.Count; i++)
        {
            // Candidates are non-global directors missing from the save; the method returns null
            // when none are left.
            if (!HasDirector(_directorList[i].Id) && !_directorList[i].isGlobal)
            {
                directors.Add(_directorList[i]);
            }
        }

        if (directors.Count > 0)
        {
            return directors[UnityEngine.Random.Range(0, directors.Count)];
        }
        return null;
    }

    public void AddManager(ManagerData manager)
    {
        // A worker is attached to its stage, its city's worker list is re-sorted and both
        // callbacks fire. A non-global director is bound and announced once per unlocked stage. A
        // global director gets no action.
        switch (manager.type)
        {
            case ManagerType.Worker:
                WorkerData worker = manager as WorkerData;
                ProductPipeline stage = StageManager.Instance().GetStage(worker.stage);
                stage.AddManager(worker);
                CityManager.Instance().GetCity(stage.city).SortWorkerList();
                if (OnAddManager != null)
                {
                    OnAddManager(stage.index, worker);
                }
                if (OnUpgradeWorkerPanel != null)
                {
                    OnUpgradeWorkerPanel();
                }
                break;
            case ManagerType.Director:
                DirectorData director = manager as DirectorData;
                if (!director.isGlobal)
                {
                    AddDirectorByStage(director.stages, director);

                    for (int i = 0; i < director.stages.Count; i++)
                    {
                        string stageId = director.stages[i];
                        ProductPipeline pipeline = StageManager.Instance().GetStage(stageId);
                        if (pipeline != null && !pipeline.IsLocked() && OnAddManager != null)
                        {
                            OnAddManager(pipeline.index, director);
                        }
                    } 
                }
                break;
        }
    }

    public void UpgradeManager(ManagerData manager)
    {
        switch (manager.type)
        {
            case ManagerType.Worker:
                WorkerData worker = manager as WorkerData;
                ProductPipeline stage = StageManager.Instance().GetStage(worker.stage);
                stage.UpgradeManager(manager);
                CityManager.Instance().GetCity(stage.city).SortWorkerList();
                if (OnUpgradeManager != null)
                {
                    OnUpgradeManager(stage.index, manager);
                }
                if (OnUpgradeWorkerPanel != null)
                {
                    OnUpgradeWorkerPanel();
                }
                break;
        }
    }

    public void RemoveManager(ManagerData manager)
    {

    }

    public void ManagerMoneyReady(ManagerData manager)
    {
        string stageId;
        switch (manager.type)
        {
            case ManagerType.Worker:
                stageId = (manager as WorkerData).stage;
                break;
            default:
                // A worker reports from its own stage; any other manager is cast to DirectorData
                // and reports from the active city's stage at its currentStageIndex.
                stageId = CityManager.Instance().GetActiveCity().GetStage((manager as DirectorData).currentStageIndex).id;
                break;
        }
        ProductPipeline stage = StageManager.Instance().GetStage(stageId);
        if (OnManagerMoneyReady != null)
        {
            OnManagerMoneyReady(stage.index, manager);
        }
    }
}
