using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// File browser drawn with the immediate-mode GUI: back to the parent directory, the drives, the
/// sub-directories and the files that extensionCheck accepts, each a button. draw() returns true
/// on the frame the browser finishes; outputFile is null when it was cancelled.
/// </summary>
public class FileBrowserExtended
{
    public GUISkin guiSkin;
    public Texture2D fileTexture;
    public Texture2D directoryTexture;
    public Texture2D backTexture;
    public Texture2D driveTexture;
    public Func<FileInfo, bool> extensionCheck = f => true;
    public bool allowMultipleFiles = false;
    public FileInfo outputFile;
    public FileInfo[] outputFiles = new FileInfo[0];

    private DirectoryInfo directory = new DirectoryInfo(Directory.GetCurrentDirectory());
    private List<FileInfo> chosen = new List<FileInfo>();

    public bool draw()
    {
        GUI.skin = guiSkin;
        GUILayout.Label(directory.FullName);
        // The directory opened by a click changes once the whole list is drawn.
        DirectoryInfo next = directory;
        if (directory.Parent != null && GUILayout.Button(new GUIContent("..", backTexture)))
        {
            next = directory.Parent;
        }
        foreach (string drive in Directory.GetLogicalDrives())
        {
            if (GUILayout.Button(new GUIContent(drive, driveTexture)))
            {
                next = new DirectoryInfo(drive);
            }
        }
        foreach (DirectoryInfo d in directory.GetDirectories().OrderBy(d => d.Name))
        {
            if (GUILayout.Button(new GUIContent(d.Name, directoryTexture)))
            {
                next = d;
            }
        }
        foreach (FileInfo f in directory.GetFiles().Where(extensionCheck).OrderBy(f => f.Name))
        {
            if (GUILayout.Button(new GUIContent(f.Name, fileTexture)))
            {
                // With several files allowed a click adds the file or takes it out again.
                bool isChosen = chosen.Any(c => c.FullName == f.FullName);
                if (allowMultipleFiles && isChosen)
                {
                    chosen.RemoveAll(c => c.FullName == f.FullName);
                }
                else
                {
                    if (!allowMultipleFiles) chosen.Clear();
                    chosen.Add(f);
                }
            }
        }
        directory = next;
        if (GUILayout.Button("Select"))
        {
            return Finish(chosen.FirstOrDefault());
        }
        if (GUILayout.Button("Cancel"))
        {
            chosen.Clear();
            return Finish(null);
        }
        return false;
    }

    // The next draw() starts again in the same directory with nothing chosen.
    private bool Finish(FileInfo first)
    {
        outputFile = first;
        outputFiles = chosen.ToArray();
        chosen = new List<FileInfo>();
        return true;
    }
}
