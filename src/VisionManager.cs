/// <summary>
/// Tracks which 30-degree grid cell the view points at and sends vision_grid_changed through
/// EventManager whenever the cell changes. calc_grid rounds to the nearest multiple of 30, with
/// halves rounding up: 44 gives 30, 45 gives 60 and -20 gives -30. For y a negative result is moved
/// up by 360, so -20 gives 330, while x keeps negative values. Because last_key starts as x0_y90, a
/// first update that lands on that cell sends no event.
/// </summary>
public class VisionManager
{
    protected static VisionManager instance = null;

    public int x_grid = 0;
    public int y_grid = 90;
    public string last_key = "x0_y90";

    private VisionManager() { }

    public void update(ElsatorMedia media, float x_degree, float y_degree)
    {
        x_grid = calc_grid(x_degree, false);
        y_grid = calc_grid(y_degree, true);

        var key = string.Concat("x", x_grid, "_y", y_grid);

        if (last_key != key)
        {
            last_key = key;
            // emit event log.
            var data = new LoggingManager.LogData(LoggingManager.event_types.vision_grid_changed.ToString(), media, new LoggingManager.LogDataVision(last_key, x_grid, y_grid));
            EventManager.get_instance().execute(LoggingManager.event_types.vision_grid_changed.ToString(), data);
        }
    }

    public int calc_grid(float v, bool positive)
    {
        int step       = 30;
        float v_offset = v + (step / 2);
        int r = (int)(UnityEngine.Mathf.Floor(v_offset / step) * step);
        if (positive)
        {
            if (r < 0)
            {
                r = 360 + r;
            }
        }
        return r;
    }

    public static VisionManager get_instance()
    {
        if (instance == null)
        {
            instance = new VisionManager();
        }
        return instance;
    }
}
