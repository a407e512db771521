namespace DevComponents.DotNetBar.Design
{
    using System.Collections;
    using System.ComponentModel.Design;

    public class BaseItemDesigner : ComponentDesigner
    {
        /// <summary>
        /// A design host calls this once for a component that it has just created.
        /// </summary>
        public override void InitializeNewComponent(IDictionary defaultValues)
        {
            base.InitializeNewComponent(defaultValues);
            SetDesignTimeDefaults();
        }

        protected virtual void SetDesignTimeDefaults()
        {
        }
    }
}
