/*
 * Holds the main window's position, size and maximized state for the last session in a
 * serializable class. Every property reads and writes a static field, so every instance shares one
 * set of values. GetSizeAndPos copies these values from the main form.
 */
namespace SelsaRen.Generate.Core
{
    using System;
	using SelsaRen.Generate.ViewModel.Common;

    using Generate.UI.Forms;
	using System.Windows.Forms;
	using System.Xml.Serialization;

	[Serializable]
    public class LastSessionSettings
    {
        /// <summary>
        /// Each constructed instance, including one made by a serializer, becomes the one Instance
        /// returns; Instance creates one on first access when none exists.
        /// </summary>
        public LastSessionSettings()
        {
            lss_instance = this;
        }

        public int Left
        {
            get => left;
            set => left = value;
        }

        public int Right
        {
            get => right;
            set => right = value;
        }

        public int Top
        {
            get => top;
            set => top = value;
        }

        public int Width
        {
            get => width;
            set => width = value;
        }

        public int Height
        {
            get => height;
            set => height = value;
        }

        public bool Maximized
        {
            get => maxmizied;
            set => maxmizied = value;
        }

        /// <summary>
        /// XmlIgnore keeps this static accessor out of serialized output.
        /// </summary>
        [XmlIgnore]
        public static LastSessionSettings Instance => lss_instance ?? (new LastSessionSettings());

        private static LastSessionSettings lss_instance;

		private static int left;

		private static int right;

		private static int top;

		private static int width;

		private static int height;

		private static bool maxmizied;

		public void GetSizeAndPos(MainForm form)
		{
			Left = form.Location.X;
			Right = form.Right;
			Top = form.Location.Y;
			Width = form.Width;
			Height = form.Height;
			Maximized = form.WindowState == FormWindowState.Maximized;
		}
    }
}
