using SelsaRen.Common.UI.Forms;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SelsaRen.Generate
{
    /// <summary>
    /// Class that inherits from MetroMessageInternal to display MetroForm MessageBox dialogues 
    /// </summary>
    public class MetroMessageEx : MetroMessageInternal
    {
        #region Message box wrapper methods

        /// <summary>
        /// Displays form showing the exception
        /// </summary>
        /// <param name="ex">Exception that needs to be displayed</param>
        /// <returns></returns>
        public static DialogResult Exception(Exception ex)
        {
            // The single-argument overloads pass a null owner and leave the owner choice to the
            // base ShowInternal.
            return MetroMessageEx.Exception(null, ex);
        }

        /// <summary>
        /// Displays form showing the exception
        /// </summary>
        /// <param name="ex">Exception that needs to be displayed</param>
        /// <param name="owner">Window that will be given as an owner of the form</param>
        /// <returns></returns>
        public static DialogResult Exception(IWin32Window owner, Exception ex)
        {
             // Only ex.Message is shown; the stack trace and inner exceptions are not. A null ex
             // throws NullReferenceException here before any dialogue appears.
             return MetroMessageEx.ShowInternal(owner, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Displays form showing the information text
        /// </summary>
        /// <param name="text">Information text</param>
        /// <returns></returns>
        public static DialogResult Info(string text)
        {
            return MetroMessageEx.Info(null, text);
        }
        
        /// <summary>
        /// Displays form showing the information text
        /// </summary>
        /// <param name="owner">Window that will be given as an owner of the form</param>
        /// <param name="text">Information text</param>
        /// <returns></returns>
        public static DialogResult Info(IWin32Window owner, string text)
        {
            return MetroMessageEx.ShowInternal(owner, text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays form showing the message text
        /// </summary>
        /// <param name="text">Information text</param>
        /// <returns></returns>
        public static DialogResult Message(string text)
        {
            return MetroMessageEx.Message(null, text);
        }

        /// <summary>
        /// Displays form showing the message text
        /// </summary>
        /// <param name="owner">Window that will be given as an owner of the form</param>
        /// <param name="text">Information text</param>
        /// <returns></returns>
        public static DialogResult Message(IWin32Window owner, string text)
        {
            // Uses the same buttons and icon as Info, so the two methods currently produce
            // identical dialogues.
            return MetroMessageEx.ShowInternal(owner, text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Show a form to display an application-modal message box with specified UAC needed button.
        /// </summary>
        /// <param name="text">Information text</param>
        /// <param name="buttons">Dialog button</param>
        /// <param name="icon">Dialog icon</param>
        /// <returns></returns>
        public static DialogResult MessageUAC(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MetroMessageEx.MessageUAC(null, text, buttons, icon);
        }

        /// <summary>
        /// Show a form to display an application-modal message box with specified UAC needed button.
        /// </summary>
        /// <param name="owner">Window that will be given as an owner of the form</param>
        /// <param name="text">Information text</param>
        /// <param name="buttons">Dialog button</param>
        /// <param name="icon">Dialog icon</param>
        /// <returns></returns>
        public static DialogResult MessageUAC(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // This unqualified call binds to the private five-parameter overload in this class
            // rather than the base method, so the fixed caption is still applied.
            return ShowInternal(owner, text, buttons, icon,true);
        }

        /// <summary>
        /// Displays form showing the question text
        /// </summary>
        /// <param name="text">Question text</param>
        /// <param name="buttons">Buttons to be displayed on the dialogue</param>
        /// <returns></returns>
        public static DialogResult Question(string text, MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel)
        {
            return MetroMessageEx.Question(null, text, buttons);
        }

        /// <summary>
        /// Displays form showing the question text
        /// </summary>
        /// <param name="owner">Window that will be given as an owner of the form</param>
        /// <param name="text">Question text</param>
        /// <param name="buttons">Buttons to be displayed on the dialogue</param>
        /// <returns></returns>
        public static DialogResult Question(IWin32Window owner, string text, MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel)
        {
            // Defaults to YesNoCancel, so callers may get DialogResult.Cancel as well as Yes or
            // No.
            return MetroMessageEx.ShowInternal(owner, text, buttons, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Displays form showing the question text with UAC needed button
        /// </summary>
        /// <param name="text">Question text</param>
        /// <param name="buttons">Buttons to be displayed on the dialogue</param>
        /// <returns></returns>
        public static DialogResult QuestionUAC(string text, MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel)
        {
            return MetroMessageEx.QuestionUAC(null, text, buttons);
        }

        /// <summary>
        /// Displays form showing the question text with UAC needed button
        /// </summary>
        /// <param name="owner">Window that will be given as an owner of the form</param>
        /// <param name="text">Question text</param>
        /// <param name="buttons">Buttons to be displayed on the dialogue</param>
        /// <returns></returns>
        public static DialogResult QuestionUAC(IWin32Window owner, string text, MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel)
        {
            // Only MessageUAC and QuestionUAC pass true; every other method leaves checkUACNeeded
            // at its default of false.
            return MetroMessageEx.ShowInternal(owner, text, buttons, MessageBoxIcon.Question, true);
        }

        /// <summary>
        /// Displays form showing the warning text
        /// </summary>
        /// <param name="text">Warning text</param>
        /// <param name="buttons">Buttons to be displayed on the dialogue</param>
        /// <returns></returns>
        public static DialogResult Warning(string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return MetroMessageEx.Warning(null, text, buttons);
        }

        /// <summary>
        /// Displays form showing the warning text
        /// </summary>
        /// <param name="owner">Window that will be given as an owner of the form</param>
        /// <param name="text">Warning text</param>
        /// <param name="buttons">Buttons to be displayed on the dialogue</param>
        /// <returns></returns>
        public static DialogResult Warning(IWin32Window owner, string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            // Defaults to a single OK button, unlike Question.
            return MetroMessageEx.ShowInternal(owner, text, buttons, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Shows the dialogue through the base ShowInternal method, using the product name as caption
        /// </summary>
        /// <param name="owner">Owner window</param>
        /// <param name="text">Text to be shown on the dialogue</param>
        /// <param name="buttons">Buttons to be shown on the dialogue</param>
        /// <param name="icon">>Icon to be shown on the dialogue</param>
        /// <param name="checkUACNeeded">Whether admin rights are needed for running a specific task</param>
        /// <returns>Result dialog result</returns>
        private static DialogResult ShowInternal(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon, bool checkUACNeeded = false)
        {
            // The caption is fixed here, so callers of this class cannot supply their own.
            return  MetroMessageInternal.ShowInternal(owner, text, "SelsaRen Generate", buttons, icon, checkUACNeeded);
        }
        #endregion
    }
}
