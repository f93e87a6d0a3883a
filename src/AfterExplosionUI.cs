/*
 * Drives a post-explosion panel with two choices: IntoStardustEvent is raised directly, while
 * archiving first opens a name field whose confirm button raises ArchiveEvent. Opening and closing
 * the field swap which controls are visible, so the main buttons and the confirm panel are never
 * shown together.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AfterExplosionUI : MonoBehaviour
{
    [SerializeField] private Button _intoStardustButton;
    [SerializeField] private Button _archiveButton;
    [SerializeField] private Button _archiveCancelButton;
    [SerializeField] private GameObject _archiveConfirmParent;
    [SerializeField] private TMP_InputField _archiveNameField;
    [SerializeField] private Button _archiveConfirmButton;

    public event Action IntoStardustEvent;
    public event Action<string> ArchiveEvent;

    /// <summary>
    /// Listeners are attached once here, and both events use null-conditional invocation, so a
    /// click with no subscribers does nothing.
    /// </summary>
    private void Awake()
    {
        _archiveButton.onClick.AddListener(OpenArchiveField);
        _archiveCancelButton.onClick.AddListener(CloseArchiveField);
        _intoStardustButton.onClick.AddListener(() => IntoStardustEvent?.Invoke());
        _archiveConfirmButton.onClick.AddListener(ConfirmArchive);
    }

    private void OpenArchiveField()
    {
        _archiveNameField.text = "";
        _archiveConfirmParent.SetActive(true);
        _archiveButton.gameObject.SetActive(false);
        _intoStardustButton.gameObject.SetActive(false);
    }

    private void CloseArchiveField()
    {
        _archiveConfirmParent.SetActive(false);
        _archiveButton.gameObject.SetActive(true);
        _intoStardustButton.gameObject.SetActive(true);
    }

    private void ConfirmArchive()
    {
        // The name is passed exactly as typed, even if it is empty, and the panel closes
        // afterwards.
        ArchiveEvent?.Invoke(_archiveNameField.text);
        CloseArchiveField();
    }
}
