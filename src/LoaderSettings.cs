/*
 * One Load request: the screen preset, the scenes to load, the PlayFab steps to run in parallel or
 * in sequence, and whether a later event closes the loader.
 */
using System.Collections.Generic;

public class LoaderSettings
{
    public LoaderPreset loaderPreset;
    public string[] nextScenes;
    public List<LoaderStep> loaderFunctionsAsync = new List<LoaderStep>();
    public List<LoaderStep> loaderFunctionsSync = new List<LoaderStep>();
    public bool sceneDependentLoad;
}
