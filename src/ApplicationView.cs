using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;
using BestHTTP;

namespace Albetia
{
    /// <summary>
    /// This is the default script to handle the Application Launch Scene
    /// </summary>
    public class ApplicationView : MonoBehaviour
    {
        public GameObject loadingCanvas;

        public Dropdown serverList;
        public Dropdown projectList;
        public Button launchButton;

        public Toggle noTemplate;

        /// <summary>
        /// Set your Albetia Base Endpoints here
        /// </summary>
        public List<string> serverEndpoints = new List<string>();

        private class ProjectData
        {
            public string name;
            public int id;
        };

        private Dictionary<string, List<ProjectData>> projects = new Dictionary<string, List<ProjectData>>();

        /// <summary>
        /// This event is triggered once the loading has completed and results are ready to be displayed by the GUI
        /// </summary>
        public delegate void OnDownloadDone();

        // Use this for initialization
        private void Start()
        {
            projectList.gameObject.SetActive(false);
            serverList.gameObject.SetActive(false);
            launchButton.gameObject.SetActive(false);
            noTemplate.gameObject.SetActive(false);

            for (int i = 0; i < serverEndpoints.Count; ++i)
            {
                projects.Add(serverEndpoints[i], new List<ProjectData>());
            }

            AlbetiaUtil.Instance.CheckInternetConnection(() =>
            {
                // start downloads
                StartDownloads();
            }, true);
        }

        private void StartDownloads()
        {
            int doneCount = 0;

            // go through and start whole host of downloads
            for (int i = 0; i < serverEndpoints.Count; ++i)
            {
                // need to store this since we loop, and to avoid loops
                int serverID = i;

                // One request per server runs at once; doneCount is shared by every callback, so
                // the list is built only after every server has answered, successfully or not.
                AlbetiaHTTPManager.Instance.Request(new AlbetiaURL(serverEndpoints[serverID] + "/api/Application"), (HTTPResponse res, AlbetiaHTTPManager.RequestState state) =>
                {
                    if (state == AlbetiaHTTPManager.RequestState.SUCCESS)
                    {
                        // On failure the server keeps its empty list, which LaunchProject treats
                        // as nothing to launch.
                        List<ProjectData> projectData = projects[serverEndpoints[serverID]];

                        // safe attempt to load the data as we dont know if the URL will be weird
                        try
                        {
                            AlbetiaJSON json = new AlbetiaJSON(res.DataAsText);

                            // AlbetiaJSON gives a null node for text it cannot parse instead of
                            // throwing, so that case goes to the error entry below by hand.
                            if (json.Current.IsNullNode())
                                throw new FormatException("The project list is not JSON.");

                            // The count is read once into projectCount, so the loop bound is fixed
                            // before any node is read.
                            for (int projectCount = json.Current.Count(), j = 0; j < projectCount; ++j)
                            {
                                ProjectData data = new ProjectData();
                                data.name = json.Current.GetNode(j).GetNode("Title").GetString();
                                data.id = json.Current.GetNode(j).GetNode("ID").GetInt();

                                // Reads the same node a second time, so an ID of 0 stays 0.
                                if (data.id == 0)
                                    data.id = json.Current.GetNode(j).GetNode("ID").GetInt();

                                projectData.Add(data);
                            }
                        }
                        catch
                        {
                            // safely clear project data
                            projectData.Clear();

                            // set some default errors
                            ProjectData data = new ProjectData();
                            data.name = "ERROR LOADING";
                            data.id = -1;

                            projectData.Add(data);
                        }
                    }

                    doneCount += 1;

                    // if done count is equal to the required server count
                    if (doneCount >= serverEndpoints.Count)
                    {
                        // lets notify the GUI that the results are good and ready to be shown
                        DownloadComplete();
                    }

                }, null, false);
            }
        }

        private void DownloadComplete()
        {
            serverList.gameObject.SetActive(true);

            List<Dropdown.OptionData> serverOptions = new List<Dropdown.OptionData>();

            for (int i = 0; i < serverEndpoints.Count; ++i)
            {
                var option = new Dropdown.OptionData();
                option.text = serverEndpoints[i];

                serverOptions.Add(option);
            }

            serverList.options = serverOptions;

            // The listener is added on every call; calling DownloadComplete again would register
            // OnValueChanged twice.
            serverList.onValueChanged.AddListener(OnValueChanged);
            // Fills the project list for the first server by hand, since setting options does not
            // raise onValueChanged. This throws if there are no endpoints.
            OnValueChanged(0);

            loadingCanvas.SetActive(false);
        }

        private void OnValueChanged(int val)
        {
            projectList.gameObject.SetActive(true);
            launchButton.gameObject.SetActive(true);
            noTemplate.gameObject.SetActive(true);

            List<Dropdown.OptionData> projectOptions = new List<Dropdown.OptionData>();

            // val is a dropdown index that matches serverEndpoints order because the options were
            // built from that list in the same order.
            List<ProjectData> projectData = projects[serverEndpoints[val]];

            for (int i = 0; i < projectData.Count; ++i)
            {
                var option = new Dropdown.OptionData();
                option.text = projectData[i].name;

                projectOptions.Add(option);
            }

            projectList.options = projectOptions;
        }

        public void LaunchProject()
        {
            string server = serverEndpoints[serverList.value];

            // server request failed so there is nothing to launch
            if (projectList.value >= projects[server].Count)
                return;

            ProjectData data = projects[server][projectList.value];

            // user probably had server error so dont attempt
            if (data.id == -1)
                return;

            // The build info must be written before scene 1 loads, since that scene can read the
            // saved file.
            SaveBuildInfo(data, server);
            SceneManager.LoadSceneAsync(1);
            loadingCanvas.SetActive(true);

            serverList.gameObject.SetActive(false);
            projectList.gameObject.SetActive(false);
            launchButton.gameObject.SetActive(false);
            noTemplate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Do not use this function, it is for internal use ONLY to save the required Autobuild.json file
        /// </summary>
        private void SaveBuildInfo(ProjectData data, string baseAPI)
        {
            var autobuild_path = AlbetiaAPIHelper.GetAutobuildPath();
            var sb = new StringBuilder();

            sb.Append("{");
            sb.Append("\n");
            sb.Append("\"ProjectID\"");
            sb.Append(":");
            sb.Append("\"" + data.id + "\"");
            sb.Append(",\n");
            sb.Append("\"BaseApiUrl\"");
            sb.Append(":");
            sb.Append("\"" + baseAPI + "\"");
            sb.Append(",\n");
            sb.Append("\"IsThreaded\"");
            sb.Append(":");
            sb.Append("\"true\""); // All Prefabs are already setup to be downloaded via Threads
            sb.Append(",\n");
            sb.Append("\"ForceUnlit\"");
            sb.Append(":");
            sb.Append("\"false\"");  // GUI Application always lit
            sb.Append(",\n");
            sb.Append("\"ForceNoTemplate\"");
            sb.Append(":");
            sb.Append("\"" + (noTemplate.isOn ? "true" : "false") + "\"");
            sb.Append("\n");
            sb.Append("}");

            AlbetiaAPIHelper.SaveTextFile(sb.ToString(), autobuild_path);
        }
    }
}
