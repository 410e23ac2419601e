/*
 * Drives a maze round. States published on stateSubject build the next maze, start timed path
 * destruction in boss mode, or reset challenge progress on failure. Player input comes through
 * TryMoveDirect and TryRollBack, which extend or shrink _path, the ordered list of cells drawn
 * from the start cell, with _lastSelectedPath as its head. Stage and challenge counters are read
 * and written through DataManager, so they persist between sessions. Maze's destruction coroutine
 * calls TryDestroyFirstBlock, which removes cells from the front of the same list.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class GameManager
{
    [Inject]
    private ResourceManager _resourceManager;
    [Inject]
    private DataManager _dataManager;
    [Inject]
    private ThirdPartyManager _thirdPartyManager;
    [Inject(Id = "Main")]
    private FixedCam _camera;
    [Inject]
    private LobbyUI _lobbyUI;
    [Inject]
    private PlayerSettings _playerSettings;

    public GameStates GameState
    {
        get => _state;
    }
    public Maze ActiveMaze
    {
        get => _maze;
        set => _maze = value;
    }
    public PathSelectable LastSelectedPath
    {
        get => _lastSelectedPath;
    }


    public int CurrentStage
    {
        get => _dataManager.CurrentStage;
        set => _dataManager.CurrentStage = value;
    }
    public bool IsChallenging
    {
        get => _dataManager.IsChallenging;
    }

    #region Conductor
    /// <summary>
    /// Every OnNext passes through _OnStateChange, and that is the only place _state is assigned.
    /// </summary>
    public Subject<GameStates> stateSubject = new Subject<GameStates>();
    #endregion Conductor

    #region Variables
    private GameStates _state;

    private Maze _maze;

    private PathSelectable _lastSelectedPath;
    private List<PathSelectable> _path = new List<PathSelectable>();
    #endregion

    public GameManager()
    {
        // Subscribing in the constructor ensures that even the first published state is handled.
        stateSubject.Subscribe(_OnStateChange);
    }

    #region State

    private void _OnStateChange(GameStates state)
    {
        _state = state;

        switch (state)
        {
            // Entering Lobby loads and builds the maze for the current stage or for the challenge.
            case GameStates.Lobby:
                _PrepareInGameResource();
                break;
            case GameStates.Playing:
                _thirdPartyManager.FBGameTryLog();
                // _maze must already have been built by a Lobby transition before Playing is
                // published.
                if (_maze.mode == MazeMode.FollowEnemy)
                    _maze.StartDestroyPath();
                break;
            case GameStates.GameOver:
                // A failed challenge run sets the stored ChallengeCount back to 0.
                if (_dataManager.IsChallenging)
                    _dataManager.ChallengeCount = 0;
                _thirdPartyManager.TriggerFail();
                _thirdPartyManager.PlayFailSound();
                break;
        }
    }
    #endregion State

    #region Method
    /// <summary>
    /// Builds the new maze before destroying the previous one. It returns early when no stage data
    /// loads, leaving the old maze and path in place.
    /// </summary>
    public void _PrepareInGameResource()
    {
        var last = _maze;
        var newMaze = _resourceManager.Maze;
        MazeSerialize mazeData;

        if (_dataManager.IsChallenging)
            mazeData = _dataManager.GetChallengeMazeDataFromFile();
        else
            mazeData = _dataManager.GetMazeDataFromFile(CurrentStage);

        if (mazeData == null)
            return;
        mazeData.DeSerialize(ref newMaze);

        // Example with BossPerStage 5: stages 0, 5 and 10 become FollowEnemy mazes, since 0 % 5 is
        // 0. Challenge mazes never change mode here.
        if (!_dataManager.IsChallenging && CurrentStage % _dataManager.BossPerStage == 0)
            newMaze.mode = MazeMode.FollowEnemy;

        newMaze.BuildMaze();
        _maze = newMaze;

        if (last != null)
            last.DestroyMaze();

        // The path restarts with only the start cell, which becomes the head for movement.
        _path.Clear();
        _path.Add(ActiveMaze.startPath);
        _lastSelectedPath = _path[0];
        _camera.SetCameraPosition(_maze);
    }

    public void OnSuccessMove()
    {
        _camera.ShakeCamera();
        _resourceManager.Dust.transform.position = _lastSelectedPath.transform.position;
        _thirdPartyManager.TriggerLightImpact();
        _thirdPartyManager.PlayMoveSound();
    }

    private void _OnSuccessGame()
    {
        if(_dataManager.IsChallenging)
        {
            _dataManager.ChallengeCount += 1;
        }
        else
        {
            // With NormalMapCount 10, clearing stage 9 switches to challenge mode while
            // CurrentStage stays at 9; clearing any earlier stage advances it by one.
            if (CurrentStage >= _dataManager.NormalMapCount - 1)
                _dataManager.IsChallenging = true;
            else
                CurrentStage += 1;
        }
        _camera.ShakeCamera();
        // Result is published before the effects, so the state is no longer Playing and a running
        // destroy coroutine stops at its next check.
        stateSubject.OnNext(GameStates.Result);
        _thirdPartyManager.TriggerSuccess();
        _thirdPartyManager.PlaySuccessSound();

        _resourceManager.SuccessParticle.transform.position = _maze.endPath.transform.position;
    }

    /// <summary>
    /// Returns true only when the first step lands on a non-vertex cell. It returns false when
    /// there is no neighbor in that direction, when the end cell is reached, or when the first step
    /// stops on a vertex, even though the path changed in that last case.
    /// </summary>
    public bool TryMoveDirect(Vector3 move)
    {
        if (_state != GameStates.Playing)
            return false;
        if (_maze == null)
            return false;

        // 현재 위치에서 입력 받은 위치의 지점을 찾는다.
        int nextPath = _lastSelectedPath.adjustPath.FindIndex(p =>
            p.x == _lastSelectedPath.x + move.x && p.y == _lastSelectedPath.y + move.y);

        // 못찾으면 움직일 수 없는 위치다.
        if (nextPath == -1)
            return false;
        
        // Neighbors are matched by grid coordinates, so move must hold whole unit steps such as
        // (1,0) or (0,-1); its x and y are compared directly with the cell x and y.
        PathSelectable nextSelectedPath = _lastSelectedPath.adjustPath[nextPath];
        if (nextSelectedPath == _maze.endPath)  // 도착 지점을 만나면 종료
        {
            _OnSuccessGame();
            return false;
        }


        // 찾은 위치가 이미 지나온 경로라면 back!
        if (_path.Contains(nextSelectedPath))
        {
            // Stepping back onto a drawn cell erases the current head and removes it from _path,
            // so the path shrinks by one.
            _lastSelectedPath.RemovePath();
            _path.Remove(_lastSelectedPath);
            _lastSelectedPath = nextSelectedPath;
        }
        else
        {
            nextSelectedPath.DrawPath();
            _path.Add(nextSelectedPath);
            _lastSelectedPath = nextSelectedPath;
        }
            
        // 지나온 지점이 중복되는 부분이라면 정거장임 멈춰!
        if (nextSelectedPath.IsVertex) 
            return false;

        // 재귀날려서 갈수 있는곳 까지 가라
        TryMoveDirect(move);
        
        return true;
    }

    public bool TryRollBack()
    {
        // At least two cells are needed, because the direction runs from the head back to the
        // previous cell.
        if (_path.Count < 2)
            return false;
        // 이번에 처리해야할 방향.
        Vector2 move = new Vector2(_path[_path.Count - 2].x - _lastSelectedPath.x, _path[_path.Count - 2].y - _lastSelectedPath.y);
        
        // Example: previous cell (3,2) and head (4,2) give move (-1,0). The loop then erases cells
        // in that direction until it lands on a vertex or finds no neighbor.
        PathSelectable nextSelectedPath;
        do
        {
            // 현재 방향에 경로가 존재하는지 검색
            int nextPath = _lastSelectedPath.adjustPath.FindIndex(p =>
                p.x == _lastSelectedPath.x + move.x && p.y == _lastSelectedPath.y + move.y);

            if (nextPath == -1) // 존재하지 않는다면 종료
                break;

            nextSelectedPath = _lastSelectedPath.adjustPath[nextPath];
            _lastSelectedPath.RemovePath();         // 현재 세선 on 되어있으면 off
            _path.Remove(_lastSelectedPath);        // 현재 세선 리스트에서 제외
            _lastSelectedPath = nextSelectedPath;   // 다음 지점으로 이동
        } while (!nextSelectedPath.IsVertex);       // 꼭지점에 도달하지 않았다면 반복

        _resourceManager.Dust.transform.position = _lastSelectedPath.transform.position;
        _thirdPartyManager.TriggerLightImpact();
        _thirdPartyManager.PlayMoveSound();
        return true;
    }
    #endregion Method

    #region Map Builder
    /// <summary>
    /// Same as _PrepareInGameResource, but it takes the data directly and skips the null check, the
    /// challenge choice and the boss-stage mode change.
    /// </summary>
    public void _TempPrepareInGameResource(MazeSerialize mazeData)
    {
        var last = _maze;
        var newMaze = _resourceManager.Maze;
        
        mazeData.DeSerialize(ref newMaze);
        newMaze.BuildMaze();
        _maze = newMaze;

        if (last != null)
            last.DestroyMaze();

        _path.Clear();
        _path.Add(ActiveMaze.startPath);
        _lastSelectedPath = _path[0];
        _camera.SetCameraPosition(_maze);
    }

    public bool TryDestroyFirstBlock()
    {
        bool ret = true;
        // With at most one cell left, GameOver is published and false is returned, but the first
        // cell is still destroyed below.
        if (_path.Count <= 1) 
        {
            stateSubject.OnNext(GameStates.GameOver);
            ret = false;
        }
        // Destruction starts from the front, with the start cell first, so the drawn path is eaten
        // from its oldest end.
        PathSelectable destroyPath = _path[0];
        _maze.DestroyPath(destroyPath);
        _path.Remove(destroyPath);
        _camera.ShakeCamera();
        _thirdPartyManager.TriggerLightImpact();
        return ret;
    }
    #endregion Map Builder
}
