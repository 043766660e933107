namespace Renderer
{
    /// <summary>
    /// The sprite fonts SceneRenderer loads, each from Content/fonts under its own name.
    /// </summary>
    public enum fonts
    {
        MENUFONT,
        FLAMESOLID64,
        regspacing
    }
}
