/*
 * Draws the aiming preview of the ball's path: a polyline mesh of sampled predicted positions, a
 * sparse row of dots, and an arrow at the end of the drawn stretch. A cross replaces the arrow
 * when the static IsValidInput is false. A second ghost polyline with its own material is drawn on
 * demand through DrawGhost. Initialize must run before anything is drawn, and DrawTrajectory also
 * needs mainCamera, set in OnLevelStarted. How far the path is drawn depends on game type and on a
 * static help amount shared by all instances.
 */
using UnityEngine;
using System;
using DALTETEC.VFX;

public class BallTrajectory : MonoBehaviour
{
    /// <summary>
    /// Selects when Update redraws the main polyline: on mouse movement, on movement of this
    /// object, or every frame.
    /// </summary>
    public enum UpdateType
    {
        ON_MOUSE_MOVE,
        ON_TARGET_VALUES_CHANGED,
        ALWAYS
    }

    // Changing trajectory view to 1 extra meter
    const float EASY_VIEW_RANGE = 1.0f;
    const float PRO_VIEW_RANGE = 1.0f;
    /// <summary>
    /// View ranges scale the horizontal distance from ball start to input point in DrawTrajectory.
    /// At 1.0 the path is drawn until the ball covers that distance horizontally; the ghost's 1.8
    /// goes 80% further.
    /// </summary>
    const float GHOST_VIEW_RANGE = 1.8f;
    /// <summary>
    /// Added to the main line's range only, never to the ghost's. EnableHelp sets it to 0.5, so
    /// every game type then draws 1.5 times the input distance.
    /// </summary>
    private static float HELP_AMOUNT = 0.0f;
    private static bool ms_bHelpEnabled = false;

    private DALTETEC.VFX.Polyline polyline = null;
    private GameObject polylineGo = null;

    private DALTETEC.VFX.Polyline polylineGhost = null;
    private GameObject polylineGhostGo = null;

    private InputManager inputManager = null;
    private Vector3 oldPosition;
    private Vector3 oldMousePosition;
    private bool isInitialized = false;
    private GameObject camGo;
    private Camera mainCamera;
    public GameObject trajectoryArrowPrefab = null;
    public GameObject trajectoryCrossPrefab = null;
    public Material PolylineMaterial;
    public Material PolylineGhostMaterial;
    public Material PolylineHelpMaterial;
    public Material PolylineRedMaterial;
    public Material CrossMaterial;
    public Material DotMaterial;
    public Material DotImprovedMaterial;

    public UpdateType PolylineUpdateType = UpdateType.ON_MOUSE_MOVE;
    /// <summary>
    /// Sample count. Initialize adds 10, so 120 becomes 130 polyline points and 130 dot objects.
    /// </summary>
    public float PRECISION = 120;
    /// <summary>
    /// Initialize divides this by 10 and each point doubles it, so 100 becomes a drawn width of 20.
    /// </summary>
    public float WIDTH = 100;
    private DALTETEC.VFX.Polyline.Point startPt;

    // Multiple copies of the game, so this has to be a public variable
    public bool Enabled = true;

    /// <summary>
    /// Static, so one value drives the materials, arrow, cross and dots of every instance.
    /// </summary>
    static public bool IsValidInput = false;


    public GameObject trajectoryArrow = null;
    public GameObject trajectoryCross = null;
    public GameObject DotPrefab = null;
    /// <summary>
    /// One dot per sample index. DrawTrajectory shows only every iStepCalc-th one.
    /// </summary>
    private GameObject[] m_aDots;


    /// <summary>
    /// Builds the dots, two polylines seeded at the input position, their mesh objects under the
    /// level root, and the arrow and cross markers. Dots start inactive.
    /// </summary>
    public void Initialize()
    {
        inputManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<InputManager>();
        camGo = GameObject.FindGameObjectWithTag("MainCamera");
        oldPosition = transform.position;
        oldMousePosition = Input.mousePosition;
        PRECISION = PRECISION + 10;

        WIDTH = WIDTH / 10.0f;
        startPt = new Polyline.Point();

        int iDotCount = (int)PRECISION;
        m_aDots = new GameObject[iDotCount];
        for (int i = 0; i < iDotCount; i++)
        {
            m_aDots[i] = Instantiate(DotPrefab) as GameObject;
            m_aDots[i].SetActive(false);
        }

        startPt.point = inputManager.LaunchInputPos;
        startPt.tangent = DALTETEC.Math.DALTETECVector3.forward;
        startPt.normal = DALTETEC.Math.DALTETECVector3.up;
        startPt.width = WIDTH;
        startPt.v = 0;
        polyline = new DALTETEC.VFX.Polyline(name + "_pl", (int)PRECISION, startPt, null);
        polyline.minDistBetweenPoints = 0;
        polyline.minTimeBetweenPoints = 0;

        polylineGo = new GameObject(polyline.Mesh.name);
        polylineGo.transform.parent = LevelRoot.Instance.Root;
        polylineGo.AddComponent<MeshFilter>().sharedMesh = polyline.Mesh;
        polylineGo.AddComponent<MeshRenderer>().sharedMaterial = PolylineMaterial;

        polylineGhost = new DALTETEC.VFX.Polyline(name + "_pl", (int)PRECISION, startPt, null);
        polylineGhost.minDistBetweenPoints = 0;
        polylineGhost.minTimeBetweenPoints = 0;

        polylineGhostGo = new GameObject(polylineGhost.Mesh.name);
        polylineGhostGo.transform.parent = LevelRoot.Instance.Root;
        polylineGhostGo.AddComponent<MeshFilter>().sharedMesh = polylineGhost.Mesh;
        polylineGhostGo.AddComponent<MeshRenderer>().sharedMaterial = PolylineGhostMaterial;

        trajectoryArrow = Instantiate(trajectoryArrowPrefab) as GameObject;
        trajectoryArrow.transform.localScale = Vector3.one * 1.4f;
        trajectoryCross = Instantiate(trajectoryCrossPrefab) as GameObject;
        trajectoryCross.transform.localScale = Vector3.one * 1.0f;
        trajectoryCross.GetComponent<MeshRenderer>().sharedMaterial = CrossMaterial;
        isInitialized = true;
    }

    void OnLevelStarted()
    {
        //Get the main camera
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
    }

    /// <summary>
    /// Turning off hides the dots and resets the main line and arrow. The ghost and the cross are
    /// left as they are.
    /// </summary>
    public void SetEnabled(bool bValue)
    {
        Enabled = bValue;
        SetDotsEnabled(bValue);
        if (Enabled == false)
        {
            ResetTrajectory();
        }
    }

    private void SetDotsEnabled(bool bValue)
    {
        if (m_aDots != null)
        {
            int iLen = m_aDots.Length;
            for (int i = 0; i < iLen; i++)
            {
                if (m_aDots[i] != null)
                {
                    m_aDots[i].SetActive(bValue);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing before Initialize has created the ghost polyline.
    /// </summary>
    public void ResetGhost()
    {
        if (polylineGhost == null)
        {
            return;
        }

        polylineGhost.Flush();
        polylineGhost.Reset(startPt);
    }

    public void ResetTrajectory()
    {
        if (polyline == null)
        {
            return;
        }

        polyline.Flush();
        polyline.Reset(startPt);
        oldMousePosition = Vector3.zero;

        trajectoryArrow.SetActive(false);
    }

    /// <summary>
    /// Redraws only the main line, and only when enabled and initialized. While paused it skips
    /// drawing and just flushes.
    /// </summary>
    void Update()
    {
        if (!Enabled)
        {
            return;
        }
        if (!isInitialized)
        {
            return;
        }
        if (TimeManager.Instance.MasterSource.IsPaused)
        {
            polyline.Flush();
            return;
        }
        if (PolylineUpdateType == UpdateType.ON_MOUSE_MOVE)
        {
            if (oldMousePosition != Input.mousePosition)
            {
                DrawTrajectory(polyline);
                oldMousePosition = Input.mousePosition;
            }
        }
        else if (PolylineUpdateType == UpdateType.ON_TARGET_VALUES_CHANGED)
        {
            if (oldPosition != gameObject.transform.position)
            {
                DrawTrajectory(polyline);
                oldPosition = gameObject.transform.position;
            }
        }
        else if (PolylineUpdateType == UpdateType.ALWAYS)
        {
            DrawTrajectory(polyline);
        }
    }

    // Draws the ghost trajectory
    public void DrawGhost()
    {
        DrawTrajectory(polylineGhost);
    }

    /// <summary>
    /// Samples the predicted path at PRECISION even time steps up to endTime and appends them as
    /// points. For example, an input 5 units away horizontally with horizontal launch speed 10 and
    /// range 1 gives endTime 0.5 s.
    /// </summary>
    private void DrawTrajectory(DALTETEC.VFX.Polyline pPolyline)
    {
        Vector3 startVel = Utils.ComputeStartVel(inputManager.BallStartPos, inputManager.LaunchInputPos);
        float viewRange = (pPolyline == polylineGhost) ? GHOST_VIEW_RANGE : getStageViewRange();

        Vector3 inputDiff = (inputManager.LaunchInputPos - inputManager.BallStartPos);
        inputDiff.y = 0;
        float norm = inputDiff.magnitude;
        float endTime = viewRange * norm / (new Vector3(startVel.x, 0, startVel.z)).magnitude;

        Vector3 dirCamera = (camGo.transform.position - trajectoryArrow.transform.position).normalized;
        // Markers scale with the camera's field of view; at 60 degrees the scale is 1.5.
        float fScale = mainCamera.fieldOfView / 40.0f;
        if (pPolyline != polylineGhost)
        {
            if (trajectoryArrow.activeSelf == false)
            {
                trajectoryArrow.SetActive(true);
            }
            // The arrow sits at the last predicted position, faces the camera and is tilted 45
            // degrees. The cross is placed on it and oriented by the camera direction.
            trajectoryArrow.transform.position = Utils.PredictTrajectoryAtTime(inputManager.BallStartPos, startVel, endTime);
            trajectoryArrow.transform.LookAt(camGo.transform.position, Vector3.up);
            trajectoryArrow.transform.Rotate(Vector3.right, 45);
            trajectoryCross.transform.position = trajectoryArrow.transform.position;
            trajectoryCross.transform.LookAt(trajectoryArrow.transform.position + Vector3.Cross(dirCamera, Vector3.up), dirCamera);
        }
        else
        {
            if (trajectoryArrow.activeSelf == true)
            {
                trajectoryArrow.SetActive(false);
            }
        }

        Vector3 pre = inputManager.BallStartPos;

        // Dot spacing shrinks as the input moves farther away. With norm 5 the step is 15, so 130
        // samples show dots at 0, 15, and so on up to 120, nine dots.
        int iStepCalc = 30;
        if (norm > 8.0f)
        {
            iStepCalc = 5;
        }
        else if (norm > 6.0f)
        {
            iStepCalc = 10;
        }
        else if (norm > 4.0f)
        {
            iStepCalc = 15;
        }
        else if (norm > 2.0f)
        {
            iStepCalc = 20;
        }
        // All dots are hidden first, so only the indices picked this call stay visible.
        SetDotsEnabled(false);
        for (int i = 0; i < PRECISION; i++)
        {
            Vector3 localEndPos = Utils.PredictTrajectoryAtTime(inputManager.BallStartPos, startVel, endTime * i / PRECISION);

            if (pPolyline != polylineGhost) // disable dots on ghost mode
            {
                if (iStepCalc > 0)
                {
                    if (i % (iStepCalc) == 0)
                    {

                        m_aDots[i].SetActive(true);
                        m_aDots[i].transform.position = localEndPos;
                        m_aDots[i].transform.LookAt(camGo.transform.position, Vector3.up);
                        m_aDots[i].transform.Rotate(Vector3.right, 45);

                        // Dot size grows along the path from 1.25 to just under 1.35, times the
                        // field-of-view scale.
                        m_aDots[i].transform.localScale = fScale * Vector3.one * (1.25f + 0.1f * i / PRECISION);
                    }
                }
            }

            Polyline.Point pt;
            pt = new Polyline.Point();
            pt.isFirst = i == 0;
            pt.point = localEndPos;

            if (pPolyline == polylineGhost)
            {
                // Ghost points alternate u0 between 0 and 2 on even and odd samples, while every
                // main-line point uses 0.
                if (i % 2 == 0)
                {
                    pt.u0 = 0;
                    pt.u1 = 1;
                }
                else
                {
                    pt.u0 = 2;
                    pt.u1 = 1;
                }
            }
            else
            {
                pt.u0 = 0;
                pt.u1 = 1;
            }

            pt.normal = (camGo.transform.position - localEndPos).normalized;
            pt.width = WIDTH * 2.0f;
            // v is taken from the polyline's current Length divided by the sample count.
            pt.v = pPolyline.Length / PRECISION;
            // The first tangent follows the launch velocity; each later one points from the
            // previous sample to this one.
            pt.tangent = i == 0 ? startVel.normalized : (localEndPos - pre).normalized;

            pPolyline.AddPoint(pt);

            pre = localEndPos;
        }

        trajectoryArrow.transform.localScale = fScale * Vector3.one * 1.4f;

        // Invalid input shows the cross, hides the arrow and hides every dot. The arrow never
        // shows for the ghost.
        bool valid = IsValidInput;
        trajectoryCross.SetActive(!valid);
        trajectoryArrow.SetActive(valid && pPolyline != polylineGhost);

        if (!valid)
        {
            SetDotsEnabled(false);
        }

        pPolyline.Flush();
    }

    /// <summary>
    /// On resume, the main line is redrawn at once instead of waiting for Update's trigger.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        if (!bPause)
        {
            if (isInitialized && Enabled)
            {
                DrawTrajectory(polyline);
            }
        }
    }

    /// <summary>
    /// Besides returning the range, this sets the main line's material: red for invalid input,
    /// otherwise the help or normal material. Every game type returns HELP_AMOUNT + 1.0.
    /// </summary>
    private float getStageViewRange()
    {
        if (ms_bHelpEnabled)
        {
            if (IsValidInput == false)
            {
                polylineGo.GetComponent<MeshRenderer>().sharedMaterial = PolylineRedMaterial;
            }
            else
            {
                polylineGo.GetComponent<MeshRenderer>().sharedMaterial = PolylineHelpMaterial;
            }
        }
        else
        {
            if (IsValidInput == false)
            {
                polylineGo.GetComponent<MeshRenderer>().sharedMaterial = PolylineRedMaterial;
            }
            else
            {
                polylineGo.GetComponent<MeshRenderer>().sharedMaterial = PolylineMaterial;
            }
        }

        GameManager gameManager = Manager<GameManager>.Get();
        if (gameManager.GameType == GameManager.GameTypes.EASY)
        {
            return HELP_AMOUNT + EASY_VIEW_RANGE;
        }
        else if (gameManager.GameType == GameManager.GameTypes.PRO)
        {
            return HELP_AMOUNT + PRO_VIEW_RANGE;
        }
        else
        {
            return HELP_AMOUNT + PRO_VIEW_RANGE;
        }
    }

    /// <summary>
    /// Reads HELP_AMOUNT rather than the flag; EnableHelp and DisableHelp always set both together.
    /// </summary>
    public static bool IsHelpEnabled()
    {
        return HELP_AMOUNT > 0.0f;
    }

    public static void EnableHelp()
    {
        HELP_AMOUNT = 0.5f;
        ms_bHelpEnabled = true;
    }

    public static void DisableHelp()
    {
        HELP_AMOUNT = 0.0f;
        ms_bHelpEnabled = false;
    }

    /// <summary>
    /// Half-time, finish and timeout all turn the preview off through SetEnabled(false).
    /// </summary>
    void OnHalfTimeCutScene()
    {
        SetEnabled(false);
    }

    void OnFinished()
    {

        SetEnabled(false);
    }
    void OnTimeout()
    {
        SetEnabled(false);
    }
}
