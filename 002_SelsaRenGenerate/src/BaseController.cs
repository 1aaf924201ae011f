/*
 * Wraps a view so that activating copies model state into the view and deactivating writes it
 * back, returning the view's result of that update.
 */
namespace SelsaRen.Generate
{
    public class BaseController
    {
        private ITestGeneratorView m_view;

        #region Constructors

        public BaseController(ITestGeneratorView view)
        {
            m_view = view;
        }
        #endregion

        #region Public methods

        public void Activate()
        {
            m_view.UpdateView();
        }


        public bool Deactivate()
        {
            return m_view.UpdateModel();
        }
        #endregion
    }
}
