/*
 * Grid cell controller for double-clicks that works through the owning Form1: a double-click in
 * column 0 toggles a breakpoint on that row through scriptRt, and one in column 1 calls
 * setToActualExecutionLine with the row.
 */
using System;
using System.Windows.Forms;
using WindowsApplication1;
using SourceGrid;

namespace WindowsApplication1
{
    public class MouseDblClickEvent : SourceGrid.Cells.Controllers.ControllerBase
    {
 
		
		public override void OnDoubleClick(SourceGrid.CellContext sender , System.EventArgs e)
		{
        int row = sender.Position.Row;
        int col = sender.Position.Column;
        if (sender.Value == null) sender.Value = "";


        if (sender.Value != null)
            {
            // The as-cast expects the grid to sit on a Form1; any other column goes straight on to
            // the base handler.
            Form1 parentForm = sender.Grid.FindForm() as Form1;
            switch (col)
            {
                case 0:
                    parentForm.scriptRt.toggleBreakPoint(row);
                    break;
                case 1:
                parentForm.setToActualExecutionLine(row);
                 break;
            }
               
            }
        base.OnDoubleClick(sender, e);
        }

       
		}
    
	
}
