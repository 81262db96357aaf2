<?php
// Set by the control panel (PowerTools UpdateConfFile) when the guestbook is installed or edited.
$title = 'Guestbook';
$admin_email = '';
$entries_file = 'entries.txt';
