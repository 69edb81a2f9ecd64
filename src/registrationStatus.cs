/*
 * Names the three registration states: a running trial, an expired trial, and a registered copy.
 */
using System.Collections.Concurrent;
using System.Data.SQLite;
using System.Drawing.Drawing2D;
using System.Management;
using System.Resources;
using System.Windows.Forms;
using log4net;

namespace LRDisplay
{
    // Product registration status
    public enum registrationStatus
    {
        Trial,
        Expired,
        Registered
    } // registrationStatus
} // namespace
