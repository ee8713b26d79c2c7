using UnityEngine;

public class Utils
{
    //Render box visualisation
    static Material lineMaterial = null;
    static Camera gameCamera = null;

    //Render text visualisation
    static GUIStyle textStyle = null;
    static Rect textRect = new Rect(0f, 0f, 100f, 30f);

	public static void RenderBoxColliderGizmo(GameObject entity, Color color)
    {
        //Setting the color
        Gizmos.color = color;

        //Getting the box collider component
        BoxCollider boxCollider = entity.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            //Draw wire line
            Gizmos.matrix = entity.transform.localToWorldMatrix;
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);

            //Draw a point marker at the center of the gameObject
            Gizmos.DrawSphere(boxCollider.center, 0.1f);
        }
    }

    public static void RenderBoxColliderInGame(GameObject entity, Color color)
    {
        //Get the box collider component
        BoxCollider boxCollider = entity.GetComponent<BoxCollider>();
        if (boxCollider == null)
        {
            //Must contain a box collider to overlay a box render
            return;
        }

        //Convert the coordinates into world coordinates
        Vector3 A, B, C, D,
                E, F, G, H;

        Transform t = boxCollider.transform;

        //Local space points
        Vector3 p = boxCollider.center;
        Vector3 e = boxCollider.size / 2; //Because scale stretches from the center of the box collider object
        A = new Vector3(p.x - e.x, p.y + e.y, p.z - e.z);
        B = new Vector3(p.x + e.x, p.y + e.y, p.z - e.z);
        C = new Vector3(p.x - e.x, p.y - e.y, p.z - e.z);
        D = new Vector3(p.x + e.x, p.y - e.y, p.z - e.z);

        E = new Vector3(p.x - e.x, p.y + e.y, p.z + e.z);
        F = new Vector3(p.x + e.x, p.y + e.y, p.z + e.z);
        G = new Vector3(p.x - e.x, p.y - e.y, p.z + e.z);
        H = new Vector3(p.x + e.x, p.y - e.y, p.z + e.z);

        //Convert to world space points
        A = t.TransformPoint(A);
        B = t.TransformPoint(B);
        C = t.TransformPoint(C);
        D = t.TransformPoint(D);
        E = t.TransformPoint(E);
        F = t.TransformPoint(F);
        G = t.TransformPoint(G);
        H = t.TransformPoint(H);

        lineMaterial.SetPass(0);
        GL.Begin(GL.LINES);
        GL.Color(color);

        DrawGLLine(A, B);
        DrawGLLine(B, D);
        DrawGLLine(D, C);
        DrawGLLine(C, A);

        DrawGLLine(E, F);
        DrawGLLine(F, H);
        DrawGLLine(H, G);
        DrawGLLine(G, E);

        DrawGLLine(A, E);
        DrawGLLine(B, F);
        DrawGLLine(D, H);
        DrawGLLine(C, G);

        GL.End();
    }

    private static void DrawGLLine(Vector3 p1, Vector3 p2)
    {
        GL.Vertex3(p1.x, p1.y, p1.z);
        GL.Vertex3(p2.x, p2.y, p2.z);
    }

    public static void CreateLineMaterial()
    {
        if (!lineMaterial)
        {
            Shader shader = Shader.Find("Hidden/Internal-Colored");
            lineMaterial = new Material(shader);

            //Hide in unity hierarchy
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;

            //Set the render options
            lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            lineMaterial.SetInt("_ZWrite", 0);
        }
    }

    public static void SetGameCamera(Camera camera)
    {
        gameCamera = camera;
    }

    public static void RenderTextInGame(GameObject entity, string text, Color color, Vector3 offset)
    {
        if (!gameCamera)
        {
            //No camera setup, so we can't render the text
            return;
        }

        //Get the box collider component
        BoxCollider boxCollider = entity.GetComponent<BoxCollider>();
        if (boxCollider == null)
        {
            //Must contain a box collider to overlay a box render
            return;
        }

        //convert the local position of the collider center to a world position
        Vector3 worldPos = boxCollider.transform.TransformPoint(boxCollider.center);

        //Offset the generated position by the supplied value
        worldPos += offset;

        //Convert the world position coordinates into a position on the screen
        Vector3 screenCoord = gameCamera.WorldToScreenPoint(worldPos);

        //Adjust height so in game render matches top left coordinate
        screenCoord.y = Screen.height - screenCoord.y;

        //Offset the x position so it is center aligned
        textRect.x = screenCoord.x - (textRect.width / 2f);
        textRect.y = screenCoord.y;

        //Set the colour
        textStyle.normal.textColor = color;

        //Render the label
        GUI.Label(textRect, text, textStyle);

        //Reset the colour back to white ready for next use
        textStyle.normal.textColor = Color.white;
    }

    public static void CreateTextStyle()
    {
        if (textStyle != null)
        {
            //Style already exists
            return;
        }

        //Calculate the font size
        int screenHeight = Screen.height;
        int fontSize = (screenHeight / 30) - 4;

        //Setup the GUI style for text
        textStyle = new GUIStyle();
        textStyle.fontStyle = FontStyle.Bold;
        textStyle.fontSize = fontSize;
        textStyle.clipping = TextClipping.Overflow;
        textStyle.alignment = TextAnchor.MiddleCenter;
        textStyle.normal.textColor = Color.white;
    }
}
