using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestStepLib.TestPlan;

//-----------------------------------------------------------------------
/// <summary>
///   Manages the test plans and the controls that enable running them.
/// </summary>
public interface ITestPlanManager
{
  /// <summary>
  /// Gates whether the test-plan capability is offered at all.
  /// </summary>
  bool CapabilityEnabled { get; set; }
  bool TestPlanRunEnabled { get; set; }
  bool ShowFwManageButton { get; set; }

  event EventHandler TestPlanRunEnabledChanged;

  void RegisterCheckBox(CheckBox checkBox);
  void RegisterButton(Button button);
  /// <summary>
  /// Builds a plan from the requested settings and keys it by the test id, which the get and remove
  /// members then use.
  /// </summary>
  PermutationPredicateContainer CreateTestPlan(List<PermutationTerm> requestedSettings, int testId);
  ICollection<PermutationTerm> GetTestPlan(int testId);
  void RemoveTestPlan(int testId);
  /// <summary>
  /// Clears the plans for every test id at once.
  /// </summary>
  void RemoveAllTestPlans();
} // interface ITestPlanManager
