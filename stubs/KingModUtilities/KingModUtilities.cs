/*
 * Stand-in for KingModUtilities.dll, the KingModUtilities mod (com.Kingpinush.KingModUtilities), not the mod
 * itself: the members that the localization fix patches or reads. Each shows the mod's English text, so the
 * patches have something to translate; the example and the tests build the menus that the mod would build.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BepInEx;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace NS_KingModUtilities
{
    [BepInPlugin("com.Kingpinush.KingModUtilities", "KingModUtilities", "1.0.0")]
    public class MainPlugin : BaseUnityPlugin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateKiCostDescription(string numValue) => "Costs <color=#03bcff>" + numValue + " Ki</color>";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateDamageDescription(string numValue) => "<color=#E5C962>" + numValue + "% Damage</color>";
    }

    public class TrainingMenuUI : MonoBehaviour
    {
        public HGTextMeshProUGUI m_overviewButtonText;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnCharacterSelected() => m_overviewButtonText.text = "Transformations";
    }

    public class UI_TransformationDisplay : MonoBehaviour
    {
        public Text m_transformationText;
        public Text m_powerLevelText;
        public Transform m_masteryLevelSection;
        public int m_powerLevel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawElement() => m_powerLevelText.text = "Power Level: " + m_powerLevel;
    }

    public class UI_TransformationsMenu : MonoBehaviour
    {
        public Text m_mainToolTipTransformationNameText;
        public Text m_mainToolTipSkillNameText;
        public Text m_mainToolTipSkillText;
        public Text m_mainTooltipText;
        public Button m_removeTransformationButton;
        public Button m_showExtraTransformationButton;
        public MainTransformationState m_selectedTransformation;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTooltip() => m_mainToolTipTransformationNameText.text = m_selectedTransformation.GetDisplayName();

        // Adds a card named after the transformation under the parent.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateTransformationElement(DynamicArray<GameObject> elements, GameObject prefab, Transform parent, MainTransformationState state)
        {
            GameObject element = new GameObject(prefab.name, typeof(RectTransform));
            element.transform.SetParent(parent, false);
            GameObject name = new GameObject("Name", typeof(RectTransform), typeof(Text));
            name.transform.SetParent(element.transform, false);
            name.GetComponent<Text>().text = state.GetDisplayName();
            elements.Add(element);
        }
    }

    public class DynamicArray<T>
    {
        private readonly List<T> elements = new List<T>();

        public void Add(T element) => elements.Add(element);

        public int GetCount() => elements.Count;

        public T AccessElement(int index) => elements[index];
    }

    public class MainTransformationState
    {
        private readonly string displayName;

        public MainTransformationState(string displayName) => this.displayName = displayName;

        public string GetDisplayName() => displayName;
    }

    public static class PopUpTextHandler
    {
        public static readonly List<string> m_popUpTexts = new List<string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddNewPopUpText(string newText) => m_popUpTexts.Add(newText);
    }

    public class UI_Element : MonoBehaviour
    {
        public GameObject m_tutorial;
        public GameObject m_uiGO;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshTutorialUI() => m_tutorial.SetActive(true);
    }

    public class UIManager : MonoBehaviour
    {
        private static readonly string[] Tutorials =
        {
            "Enable/Disable Tutorials by pressing F1",
            "With Form Mastery, gain Experience over time or by damaging enemies. Levelling up the form grants the following:\n- An increase to your transformation's stat boost.\n- A reduction to the Ki drain of your transformation\n- An increase to your overall Ki regen.\nIn Base Form, Ki regen & max Ki is gained.",
            "Ki is a resource that your skills use. Gain some back by hitting enemies with your primary skill."
        };

        // Adds one UI element with its tutorial text under the HUD.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetupHUD(Transform selfTransform)
        {
            foreach (string tutorial in Tutorials)
            {
                UI_Element element = new GameObject("UI_Element", typeof(RectTransform), typeof(UI_Element)).GetComponent<UI_Element>();
                element.transform.SetParent(selfTransform, false);
                element.m_uiGO = element.gameObject;
                element.m_tutorial = new GameObject("Tutorial", typeof(RectTransform), typeof(Text));
                element.m_tutorial.transform.SetParent(element.transform, false);
                element.m_tutorial.GetComponent<Text>().text = tutorial;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshAllTutorialUI()
        {
            foreach (UI_Element element in FindObjectsOfType<UI_Element>()) element.RefreshTutorialUI();
        }
    }
}
