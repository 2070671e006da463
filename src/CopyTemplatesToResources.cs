/*
 * Moves versioned template files between the local download cache and a StreamingAssets-style
 * folder. The editor-only save copies the cached census and each TEMPLATE census item under the
 * target's SnowstormTemplates/versionables folder, indexing each copy as a path:version line in
 * templates.txt. At runtime the coroutine reads that index back from StreamingAssets, writes every
 * listed file into WwwCache under the same name and version, and then calls the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.garrarel.snowstorm.versioning.census;
using com.garrarel.snowstorm.versioning.unity;
using frima.common.patterns;
using UnityEngine;

public static class CopyTemplatesToResources
{
    private const char ItemSeparator = ':';
    private const char LineSeparator = '\n';
    private const string TemplateInfosFileName = "templates.txt";
    private const string StreamingAssetsPrefix = "SnowstormTemplates/versionables";
    private const string FileProtocol = "file:///";
    private const string CensusFileName = "census.json";
    private const string CensusFilePath = "versioning/V{0}/census.json";

    public static void SaveCachedTemplatesToStreamingAssetsDirectory(int version)
    {
        SaveCachedTemplatesToDirectory(version, Application.streamingAssetsPath);
    }

    public static void SaveCachedTemplatesToResourcesDirectory(int version)
    {
        SaveCachedTemplatesToDirectory(version, Application.dataPath + "/Resources");
    }

    private static void SaveCachedTemplatesToDirectory(int version, string path)
    {
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            throw new InvalidOperationException("Only works inside the Windows version of the Unity editor!");
        }

        // Deleting the previous export first means the folder ends up holding only what this run
        // copies.
        var templateDirectory = Path.Combine(path, StreamingAssetsPrefix);
        if (Directory.Exists(templateDirectory))
        {
            Directory.Delete(templateDirectory, true);
        }

        var templates = Singleton<CensusCache>.Instance.GetByCensusItemType("TEMPLATE");
        var templateLines = new List<string>();

        var pathInCensus = string.Format(CensusFilePath, version);
        var censusFileFromCache = WwwCache.GetCachedUrl("/census.json", version).Replace(FileProtocol, string.Empty).Replace('\\', '/');
        var censusFileFromResourcesDirectory = GetAssetPath(pathInCensus, path);
        var censusParent = Path.GetDirectoryName(censusFileFromResourcesDirectory);
        // Creating this directory also recreates the deleted template root, which the
        // templates.txt write at the end relies on.
        if (!Directory.Exists(censusParent))
        {
            Directory.CreateDirectory(censusParent);
        }

        File.Copy(censusFileFromCache, censusFileFromResourcesDirectory, true);
        // The census is indexed first; for example, version 3 gives the line
        // versioning/V3/census.json:3.
        templateLines.Add(pathInCensus + ':' + version + LineSeparator);

        foreach (var template in templates)
        {
            var templatePathInCensus = template.Path;
            var templateFileName = GetFileName(templatePathInCensus);
            try
            {
                var templatePathFromCache = WwwCache.GetCachedUrl(templateFileName, template.Version).Replace(FileProtocol, string.Empty).Replace('\\', '/');
                var templatePathFromResourcesDirectory = GetAssetPath(templatePathInCensus, path);
                var templateParent = Path.GetDirectoryName(templatePathFromResourcesDirectory);
                if (!Directory.Exists(templateParent))
                {
                    Directory.CreateDirectory(templateParent);
                }

                File.Copy(templatePathFromCache, templatePathFromResourcesDirectory, true);
                templateLines.Add(templatePathInCensus + ItemSeparator + template.Version + LineSeparator);
            }
            catch (Exception e)
            {
                Debug.LogError("Error while trying to get file: " + templatePathInCensus);
                Debug.LogError(e.Message);
            }
        }

        var assetPath = GetAssetPath(TemplateInfosFileName, path);
        // FileMode.Create truncates any existing index; each line already ends with the newline
        // separator, so the lines are written as they are.
        using (var fileWriter = File.Open(assetPath, FileMode.Create))
        using (var streamWriter = new StreamWriter(fileWriter))
        {
            foreach (var line in templateLines)
            {
                streamWriter.Write(line);
            }
        }
    }

    public static IEnumerator CopyTemplatesFromStreamingAssetsToCachingDirectory(Action callbackFn)
    {
        IEnumerable<string> templateInfos;

        using (var www = new WWW(FileProtocol + GetAssetPath(TemplateInfosFileName, Application.streamingAssetsPath).Replace('\\', '/')))
        {
            yield return www;

            var content = www.text;
            // Splitting on newlines leaves an empty entry after the final separator, which the
            // filter drops.
            templateInfos = content.Split(LineSeparator).Where(line => !string.IsNullOrEmpty(line));
        }

        foreach (var line in templateInfos)
        {
            var split = line.Split(ItemSeparator);
            var pathInCensus = split[0];
            var version = int.Parse(split[1]);

            using (var www = new WWW(FileProtocol + GetAssetPath(pathInCensus, Application.streamingAssetsPath)))
            {
                yield return www;

                // GetFileName turns versioning/V3/census.json into /census.json, the same name
                // Save used to read the census from the cache, paired with the same version.
                WwwCache.WriteCache(GetFileName(pathInCensus), version, www.bytes);
            }
        }

        callbackFn.Invoke();
    }

    public static string GetAssetPath(string relativePath, string prefixPath)
    {
        // For example, ("templates.txt", prefix P) gives
        // P/SnowstormTemplates/versionables/templates.txt, with separators as Path.Combine places
        // them.
        var result = CombinePaths(prefixPath, StreamingAssetsPrefix, relativePath);
        return result;
    }

    private static string CombinePaths(params string[] paths)
    {
        // Folds left, so (a, b, c) becomes Path.Combine(Path.Combine(a, b), c).
        return paths.Aggregate(Path.Combine);
    }

    private static string GetFileName(string pathInCensus)
    {
        // The leading slash is kept in both cases: a/b/c.json and c.json each give /c.json.
        return pathInCensus.Contains("/") ? pathInCensus.Substring(pathInCensus.LastIndexOf("/")) : "/" + pathInCensus;
    }
}
