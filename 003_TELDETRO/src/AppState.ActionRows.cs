using System.Collections.Generic;
using TELDETRO;

/// <summary>
/// Lignes d'action et de test choisies (à part de AppState.Actions.cs : leur type porte une image WPF).
/// </summary>
public static partial class AppState
{
    /// <summary>
    /// Action choisie dans Menu_Actions, complétée par sa table avant la page qui la lance.
    /// </summary>
    public static MaClasse_Select_Menu_Actions_ListView action;

    /// <summary>
    /// Lignes d'action lues par Menu_Actions; Entretien y prend celle de l'entretien (ID 12000).
    /// </summary>
    public static List<MaClasse_Select_Menu_Actions_ListView> ActionList = new List<MaClasse_Select_Menu_Actions_ListView>();

    /// <summary>
    /// Test choisi dans Menu_Tests, complété par sa table; Test_Generic le déroule.
    /// </summary>
    public static MaClasse_Select_Menu_Actions_ListView this_test;
}
